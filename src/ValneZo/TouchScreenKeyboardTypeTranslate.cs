/*
 * Converts the local keyboard type enum to Unity's TouchScreenKeyboardType by matching each member
 * to the Unity value with the same name, so callers can hand the result straight to Unity's
 * keyboard API.
 */
using UnityEngine;

namespace ValneZo
{
	public static class TouchScreenKeyboardTypeTranslate
	{
		public static UnityEngine.TouchScreenKeyboardType TranslateType(ValneZo.TouchScreenKeyboardType _type)
		{
			switch (_type)
			{
				case ValneZo.TouchScreenKeyboardType.Default:
					return UnityEngine.TouchScreenKeyboardType.Default;
				case ValneZo.TouchScreenKeyboardType.ASCIICapable:
					return UnityEngine.TouchScreenKeyboardType.ASCIICapable;
				case ValneZo.TouchScreenKeyboardType.NumbersAndPunctuation:
					return UnityEngine.TouchScreenKeyboardType.NumbersAndPunctuation;
				case ValneZo.TouchScreenKeyboardType.URL:
					return UnityEngine.TouchScreenKeyboardType.URL;
				case ValneZo.TouchScreenKeyboardType.NumberPad:
					return UnityEngine.TouchScreenKeyboardType.NumberPad;
				case ValneZo.TouchScreenKeyboardType.PhonePad:
					return UnityEngine.TouchScreenKeyboardType.PhonePad;
				case ValneZo.TouchScreenKeyboardType.NamePhonePad:
					return UnityEngine.TouchScreenKeyboardType.NamePhonePad;
				case ValneZo.TouchScreenKeyboardType.EmailAddress:
					return UnityEngine.TouchScreenKeyboardType.EmailAddress;

				// Any value outside the eight named members, such as one cast from 42, maps to
				// Unity's Default.
				default:
					return UnityEngine.TouchScreenKeyboardType.Default;
			}
		}
	}
}
