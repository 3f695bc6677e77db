// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// Device information and the on-screen keyboard; the host types into the keyboard through InputFeed.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string _id;

		// A stable hex id for this machine, as Unity gives one per device.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (_id == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					_id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return _id;
			}
		}

		public static bool supportsAccelerometer { get { return true; } }
	}

	public static class iPhoneSettings
	{
		public static string model { get { return "iPhone"; } }
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard last;
		internal bool doneRaw;
		readonly TouchScreenKeyboardType _type;

		TouchScreenKeyboard(string text, TouchScreenKeyboardType type)
		{
			this.text = text ?? "";
			_type = type;
			active = true;
		}

		// Opening replaces the keyboard that was open, as the device has only one.
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			if (last != null)
			{
				last.active = false;
			}
			last = new TouchScreenKeyboard(text, keyboardType);
			return last;
		}

		public static bool visible { get { return last != null && last.active; } }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get { return doneRaw; } }

		public override string ToString()
		{
			return "TouchScreenKeyboard(" + _type + ", \"" + text + "\"" + (done ? ", done" : "") + (active ? ", active" : "") + ")";
		}

		// A keyboard the host finished stays active for one frame, in which the game reads done, then closes.
		internal static void EndFrame()
		{
			if (last != null && last.doneRaw)
			{
				last.active = false;
			}
		}
	}
}
