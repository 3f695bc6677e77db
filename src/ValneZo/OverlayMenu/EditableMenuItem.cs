/*
 * Text-entry menu item. Typed text is appended and Backspace removes one character, and each
 * change passes the full new text to action. Starting from null text, the first input becomes the
 * whole text.
 */
using UnityEngine;
using System;

namespace ValneZo.OverlayMenu
{
    public class EditableMenuItem : AnimatableMenuItem
    {
        public Action<string> action;
        public string text;

        public override void OnTextInput(string __text)
        {
            text += __text;

            if (action != null)
            {
                action(text);
            }
        }

        public override void OnKeyInput(KeyCode __key)
        {
            if(__key == KeyCode.Backspace)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // Backspace on empty or null text does nothing and skips the action. Other
                    // keys are ignored.
                    text = text.Substring(0, text.Length - 1);
                    if (action != null)
                    {
                        action(text);
                    }
                }
            }
        }
    }
}
