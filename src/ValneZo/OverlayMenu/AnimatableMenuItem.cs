/*
 * Base for overlay menu entries that ease their color and width toward targets on each Update,
 * with text and key input hooks that editable items override.
 */
using UnityEngine;

namespace ValneZo.OverlayMenu
{
    public abstract class AnimatableMenuItem
    {
        public string name;
        /// <summary>
        /// Used both as the lerp factor and for visibility. A negative value makes currentColor
        /// fully transparent. It rises by 5 per second, so starting from 0 the entry reaches its
        /// targets after 0.2 s.
        /// </summary>
        public float time;
        public Color targetColor = Color.black;
        Color _currentColor;
        public Color currentColor
        {
            get
            {
                if (time < 0f)
                {
                    return new Color(0f, 0f, 0f, 0f);
                }
                else
                {
                    return _currentColor;
                }
            }
            set
            {
                _currentColor = value;
            }
        }
        public float currentWidth = 200f;
        public float targetWidth = 200f;
        public void Update()
        {
            _currentColor = Color.Lerp(_currentColor, targetColor, time);
            currentWidth = Mathf.Lerp(currentWidth, targetWidth, time);
            time += SystemTime.deltaTime * 5f;
        }

        public virtual void OnTextInput(string text)
        {
        }
        public virtual void OnKeyInput(KeyCode key)
        {
        }
    }
}
