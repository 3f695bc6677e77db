// Stand-in for the native web view plugin (LgWebView): shows nothing, records the page it was asked to show.
using System.Collections.Generic;

public class LgWebView
{
	static LgWebView _instance;
	public static LgWebView Instance { get { return _instance ?? (_instance = new LgWebView()); } }

	/// The page shown now (null when closed), its margins, and every page opened so far.
	public string Url { get; private set; }
	public int Top { get; private set; }
	public int Bottom { get; private set; }
	public int Left { get; private set; }
	public int Right { get; private set; }
	public bool IsOpen { get { return Url != null; } }
	public readonly List<string> Opened = new List<string>();

	public void OpenWebView(string url, int top, int bottom, int left, int right)
	{
		Url = url;
		Top = top; Bottom = bottom; Left = left; Right = right;
		Opened.Add(url);
	}

	public void CloseWebView() { Url = null; }

	/// A fresh plugin (nothing open, nothing recorded).
	public static void Reset() { _instance = null; }
}
