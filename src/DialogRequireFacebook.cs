/*
 * Two-button prompt built the same way as the other dialogs. Create loads the prefab, and Show
 * stores the OK and cancel callbacks. Start places the dialog at the next DialogManager depth and
 * wires both buttons. Either button plays the click sound, runs its own callback if one is set and
 * destroys the dialog, which gives the depth back in OnDestroy.
 */
using UnityEngine;

public class DialogRequireFacebook : MonoBehaviour {
    [SerializeField]
    private InputButton _btnCancel;
    [SerializeField]
    private InputButton _btnOk;


    private System.Action _okCallback;
    private System.Action _cancelCallback;


    public static DialogRequireFacebook Create(System.Action __onOkCallback = null, System.Action __onexitCallback = null) {
        GameObject go = Instantiate(Resources.Load("GUI/DIALOG_RequireFacebook"), Vector3.zero, Quaternion.identity) as GameObject;
        DialogRequireFacebook drf = go.GetComponent<DialogRequireFacebook>();
        drf.Show(__onOkCallback, __onexitCallback);

        return drf;
    }

    private void Show(System.Action __onOkCallback = null, System.Action __onexitCallback = null) {
        _okCallback = __onOkCallback;
        _cancelCallback = __onexitCallback;

        gameObject.SetActive(true);
    }

    private void Start() {
        // The depth is taken here, after Show, and released in OnDestroy, so the dialog holds one
        // counted slot for its lifetime.
        transform.position = DialogManager.GetWindowDepth(transform);

        _btnCancel.SetHandler(OnExit);
        _btnOk.SetHandler(OnOk);
    }

    private void OnExit() {
        EventDispatcher.SendEvent("SND_Click_01", null);

        if (_cancelCallback != null)
            _cancelCallback();

        Destroy(gameObject);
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
