/*
 * Score result dialog. Create loads the prefab, and Show stores the score and callbacks. Start
 * takes a depth, listens for Facebook login changes, shows the score and wires five buttons. If
 * already logged in it reports the score at once; otherwise it shows the Facebook prompt. Pressing
 * the Facebook button starts a login, and a later successful login reports the score. The info and
 * highscore buttons open sub-dialogs that hide _content until their close callbacks restore it.
 * Continue and Exit run their callbacks and destroy the dialog, and OnDestroy releases the depth
 * and unsubscribes.
 */
using UnityEngine;
using System.Collections;

public class DialogShowScore : MonoBehaviour {
    [SerializeField]
    private InputButton _btnContinue;
    [SerializeField]
    private InputButton _btnExit;
    [SerializeField]
    private InputButton _btnFacebook;
    [SerializeField]
    private InputButton _btnHighscore;
    [SerializeField]
    private InputButton _btnInfo;
    [SerializeField]
    private GameObject _fb;
    [SerializeField]
    private GameObject _content;
    [SerializeField]
    private BitmapText _txt;
    [SerializeField]
    private Hideable[] _hiders;


    private int _score;
    private System.Action _exitCallback;
    private System.Action _continueCallback;

    /// <summary>
    /// This is set only by OnFacebook, so the failure message appears only for a login this dialog
    /// started, and it is cleared after one message.
    /// </summary>
    private bool _reportLoginState = false; 


    public static DialogShowScore Create(int __score, System.Action __continueCallback = null, System.Action __onexitCallback = null) {
        GameObject go = Instantiate(Resources.Load("GUI/DIALOG_ShowScore"), Vector3.zero, Quaternion.identity) as GameObject;
        DialogShowScore dc = go.GetComponent<DialogShowScore>();
        dc.Show(__score, __continueCallback, __onexitCallback);

        return dc;
    }

    private void Show(int __score, System.Action __continueCallback = null, System.Action __onexitCallback = null) {
        _score = __score;
        _continueCallback = __continueCallback;
        _exitCallback = __onexitCallback;
        _continueCallback = __continueCallback;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Start runs as a coroutine so it can pause before revealing the hideables.
    /// </summary>
    private IEnumerator Start() {
        transform.position = DialogManager.GetWindowDepth(transform);

        // Subscribes only when the singleton exists; OnDestroy makes the same check before
        // removing the handler.
        if (SingletonMonoBehaviour<FacebookConnect>.IsInstanced) {
            SingletonMonoBehaviour<FacebookConnect>.Instance.loginChanged += OnLoginChanged;
        }

        _txt.text = _score.ToString();

        _btnContinue.SetHandler(OnContinue);
        _btnExit.SetHandler(OnExit);
        _btnFacebook.SetHandler(OnFacebook);
        _btnHighscore.SetHandler(OnHighscore);
        _btnInfo.SetHandler(OnInfo);

        EventManager.RegisterTimedEventAsync("GAME", "GAMEPLAY", false, _score.ToString(), string.Empty, string.Empty);
        
        // A user who is already logged in gets the score reported immediately and never sees the
        // Facebook prompt.
        if (FacebookConnect.IsLoggedIn()) {
            ReportScore();
            _fb.SetActive(false);
        } else {
            _fb.SetActive(true);
        }

        // The _hiders are revealed half a second after the dialog starts.
        yield return new WaitForSeconds(0.5f);
        ShowHides();
    }

    private void ShowHides() {
        for (int i = 0; i < _hiders.Length; i++) {
            _hiders[i].Show();
        }
    }

    private void HideHides() {
        for (int i = 0; i < _hiders.Length; i++) {
            _hiders[i].Hide();
        }
    }

    private void OnInfo() {
        _content.SetActive(false);

        // The content stays hidden while the web view is on top; the close callback shows it
        // again.
        DialogWebView.Create("KONKURRANSEINFO", "http://www.campaign-brand.example/lol/konkurranseinfo", OnClosedWebView);
    }

    private void OnClosedWebView() {
        _content.SetActive(true);
    }

    private void ReportScore() {
        ScoreManager.ReportScore(_score, 0f, -1, -1, string.Empty);

        _fb.SetActive(false);
    }

    /// <summary>
    /// The button is re-enabled on any login result, because OnFacebook disabled it while the login
    /// ran.
    /// </summary>
    private void OnLoginChanged(bool __loggedInn) {
        _btnFacebook.isDeactivated = false;

        if (__loggedInn) {
            _fb.SetActive(false);
            ReportScore();
        } else {
            if (_reportLoginState) {
                _reportLoginState = false;
                DialogInfo.Create("Klarte ikke å koble til Facebook. Prøv igjen senere.", null);
            }
        }
    }

    private void OnHighscore() {
        if (!FacebookConnect.IsLoggedIn()) {
            EventDispatcher.SendEvent("SND_OpenDialogMessage", null);
            // Accepting the prompt calls OnFacebook, which starts the same login flow as the
            // Facebook button.
            DialogRequireFacebook.Create(OnFacebook);
        } else {
            EventDispatcher.SendEvent("SND_OpenDialogStandard", null);
            DialogHigscore.Create(OnCloseHigscore);
            _content.SetActive(false);
        }
    }

    private void OnCloseHigscore() {
        _content.SetActive(true);
    }

    private void OnFacebook() {
        _reportLoginState = true;

        EventDispatcher.SendEvent("SND_Click_01", null);
        SingletonMonoBehaviour<FacebookConnect>.Instance.OnLogin();
        _btnFacebook.isDeactivated = true;
    }

    private void OnContinue() {
        EventDispatcher.SendEvent("SND_Click_01", null);

        if (_continueCallback != null)
            _continueCallback();

        Destroy(gameObject);
    }

    private void OnExit() {
        EventDispatcher.SendEvent("SND_Click_01", null);

        if (_exitCallback != null)
            _exitCallback();

        Destroy(gameObject);
    }

    private void OnDestroy() {
        DialogManager.WindowClosed();

        if (SingletonMonoBehaviour<FacebookConnect>.IsInstanced) {
            SingletonMonoBehaviour<FacebookConnect>.Instance.loginChanged -= OnLoginChanged;
        }
    }

    private void Update() {
        // Escape exits only while _content is visible, so it is ignored while a web view or
        // highscore sub-dialog covers the content.
        if (Input.GetKeyUp(KeyCode.Escape) && _content.activeSelf)
            OnExit();
    }
}
