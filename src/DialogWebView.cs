/*
 * Full-screen web page dialog with a headline. Create loads the prefab, and Show stores the
 * headline, URL and exit callback. Start takes a DialogManager depth, wires the exit button and,
 * when an AnchorParent is present, opens the native web view. Exit closes the web view, plays the
 * click sound, runs the callback and destroys the dialog. Escape and an application pause also
 * lead to OnExit.
 */
using UnityEngine;

public class DialogWebView : MonoBehaviour {
    [SerializeField]
    private InputButton _btnExit;
    [SerializeField]
    private BitmapText _txtHeadline;


    private int _score;
    private System.Action _exitCallback;
    private string _url;
    private AnchorParent _anchorParent;


    public static DialogWebView Create(string __headline, string __url, System.Action __onexitCallback = null) {
        GameObject go = Instantiate(Resources.Load("GUI/DIALOG_Webview"), Vector3.zero, Quaternion.identity) as GameObject;
        DialogWebView de = go.GetComponent<DialogWebView>();
        de.Show(__headline, __url, __onexitCallback);

        return de;
    }

    private void Show(string __headline, string __url, System.Action __onexitCallback = null) {
        _txtHeadline.text = __headline.ToString();
        _url = __url;
        _exitCallback = __onexitCallback;
        gameObject.SetActive(true);
    }

    private void Start() {
        _anchorParent = GetComponent<AnchorParent>();

        transform.position = DialogManager.GetWindowDepth(transform);

        _btnExit.SetHandler(OnExit);

        if (_anchorParent != null) {
            // The first offset is 68 scaled by the anchor's upscale factor; for example, a factor
            // of 1.5 gives 102.
            LgWebView.Instance.OpenWebView(_url, GetScaledInt(68), 0, 0, 0);
        }
    }

    /// <summary>
    /// Rounds the value times upscaleFactor to the nearest integer, and returns 0 when there is no
    /// AnchorParent.
    /// </summary>
    private int GetScaledInt(int __int) {
        if (_anchorParent != null)
            return Mathf.RoundToInt(__int * _anchorParent.upscaleFactor);
        return 0;
    }

    private void OnExit() {
        LgWebView.Instance.CloseWebView();

        EventDispatcher.SendEvent("SND_Click_01", null);

        if (_exitCallback != null)
            _exitCallback();

        Destroy(gameObject);
    }

    /// <summary>
    /// Pausing the app closes the dialog, including its web view.
    /// </summary>
    private void OnApplicationPause(bool __isPaused) {
        if (__isPaused)
            OnExit();
    }

    private void OnDestroy() {
        DialogManager.WindowClosed();
    }

    private void Update() {
        if (Input.GetKeyUp(KeyCode.Escape))
            OnExit();
    }
}
