using UnityEngine;
using System.Collections;

/// <summary>
/// The highscore list (GUIHightscore) as a dialog over the score screen; exit closes it and calls
/// the close callback instead of returning to the main menu.
/// </summary>
public class DialogHigscore : MonoBehaviour {
    [SerializeField]
    private GUIHightscore _highscore;
    [SerializeField]
    private InputButton _btnExit;


    private System.Action _closeCallback;


    public static DialogHigscore Create(System.Action __onCloseCallback) {
        GameObject go = Instantiate(Resources.Load("GUI/DIALOG_Highscore"), Vector3.zero, Quaternion.identity) as GameObject;
        DialogHigscore dh = go.GetComponent<DialogHigscore>();
        dh.Show(__onCloseCallback);

        return dh;
    }

    private void Show(System.Action __onCloseCallback) {
        _closeCallback = __onCloseCallback;

        gameObject.SetActive(true);
        _highscore.Show(true);
    }

    /// <summary>
    /// GUIHightscore's own Start points the exit button at the main menu; a frame later the
    /// dialog takes it over.
    /// </summary>
    private IEnumerator Start() {
        transform.position = DialogManager.GetWindowDepth(transform);

        yield return null;
        _btnExit.SetHandler(OnExit);
    }

    private void OnExit() {
        EventDispatcher.SendEvent("SND_Click_01", null);

        _closeCallback();

        Destroy(gameObject);
    }

    private void OnDestroy() {
        DialogManager.WindowClosed();
    }
}
