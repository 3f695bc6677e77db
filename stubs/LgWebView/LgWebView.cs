// Stand-in for the native web view plugin (LgWebView): shows nothing, records the page it was asked to show.

public class LgWebView
{
	static LgWebView _instance;
	public static LgWebView Instance { get { return _instance ?? (_instance = new LgWebView()); } }

	/// The page shown now (null when closed).
	public string Url { get; private set; }
	public bool IsOpen { get { return Url != null; } }

	public void OpenWebView(string url, int top, int bottom, int left, int right)
	{
		Url = url;
	}

	public void CloseWebView() { Url = null; }

	/// A fresh plugin (nothing open, nothing recorded).
	public static void Reset() { _instance = null; }
}
