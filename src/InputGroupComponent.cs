/*
 * Owns one InputGroup, registers it while enabled and, when pushPopOnEnableDisable is set, pushes
 * it onto the controller's stack.
 */
using UnityEngine;

public class InputGroupComponent : MonoBehaviour
{
    public bool blocking = false;
    public bool blockDefaultHandlers = false;
    public bool pushPopOnEnableDisable = true;

    private InputGroup _inputGroup = new InputGroup();

    public InputGroup inputGroup { get { return _inputGroup; } }

    public void OnEnable()
    {
        // Flags are copied only here, so inspector changes take effect on the next enable.
        _inputGroup.blocking = blocking;
        _inputGroup.blockDefaultHandlers = blockDefaultHandlers;

        InputController.Instance.Register(_inputGroup);
        if (pushPopOnEnableDisable)
            InputController.Instance.PushGroup(_inputGroup);
    }

    public void OnDisable()
    {
        if (pushPopOnEnableDisable)
            InputController.Instance.PopGroup(_inputGroup);
        InputController.Instance.Deregister(_inputGroup);
    }
}
