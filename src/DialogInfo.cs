/*
 * Shows a one-button message dialog. Create loads the prefab from Resources and hands the text and
 * optional OK callback to Show. Start places it at the next DialogManager depth and wires the
 * button. Pressing OK plays a click sound, runs the callback if set and destroys the dialog, whose
 * OnDestroy gives the depth slot back.
 */
using UnityEngine;

public class DialogInfo : MonoBehaviour {
    [SerializeField]
    private InputButton _btnOk;
    [SerializeField]
    private BitmapText _txtDesc;


    private System.Action _okCallback;


    public static DialogInfo Create(string __text, System.Action __onOkCallback= null) {
        GameObject go = Instantiate(Resources.Load("GUI/DIALOG_Info"), Vector3.zero, Quaternion.identity) as GameObject;
        DialogInfo di = go.GetComponent<DialogInfo>();
        di.Show(__text, __onOkCallback);

        return di;
    }

    private void Show(string __text, System.Action __onOkCallback = null, System.Action __onexitCallback = null) {
        _okCallback = __onOkCallback;

        gameObject.SetActive(true);
        _txtDesc.text = __text;
    }


    private void Start() {
        transform.position = DialogManager.GetWindowDepth(transform);
        _btnOk.SetHandler(OnOk);
    }

    private void OnOk() {
        EventDispatcher.SendEvent("SND_Click_01", null);

        if (_okCallback != null)
            _okCallback();

        Destroy(gameObject);
    }

    private void OnDestroy() {
        DialogManager.WindowClosed();
    }
}
