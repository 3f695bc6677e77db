/*
 * Base class that follows one touch at a time from InputController and turns its events into
 * OnInputDown, OnInputDrag and OnInputUp calls for subclasses.
 */
using UnityEngine;
using ValneZo;

public abstract class SingleInputHandler : MonoBehaviour, IInputDepth
{
    public float inputDepth;

    public float depth { get; private set; }

    private int _inputIndex = -1;
    private Vector2 _prevPos;

    /// <summary>
    /// The source's touch is moved here and cleared on the source, so its following Hold and Up
    /// events reach this handler only.
    /// </summary>
    public void TransferInputFrom(SingleInputHandler __source)
    {
        _inputIndex = __source._inputIndex;
        __source._inputIndex = -1;
    }

    protected virtual void OnEnable()
    {
        InputController.Instance.Register(OnInput, this);
    }

    protected virtual void OnDisable()
    {
        // Disabling releases any touch the handler owns.
        _inputIndex = -1;
        InputController.Instance.Deregister(OnInput);
    }

    private bool OnInput(InputEventData __eventData)
    {
        InputEvent eventType = __eventData.type;
        Vector2 mousePosition = __eventData.pos;

        // While a touch is owned, events from other touches are ignored.
        if(_inputIndex >= 0 && __eventData.index != _inputIndex)
        {
            return false;
        }

        if(_inputIndex < 0)
        {
            // Only a Down can start ownership of a touch.
            if(eventType == InputEvent.Down)
            {
                _inputIndex = __eventData.index;
                _prevPos = mousePosition;
                return OnInputDown(mousePosition);
            }
            else
            {
                return false;
            }
        }

        if(eventType == InputEvent.Hold)
        {
            // Delta since the previous event: from (10,10) to (13,8) gives (3,-2).
            Vector2 delta = mousePosition - _prevPos;
            _prevPos = mousePosition;
            return OnInputDrag(mousePosition, delta);
        }
        else if(eventType == InputEvent.Up)
        {
            // Up always releases the touch and returns false.
            OnInputUp(mousePosition);
            _inputIndex = -1;
            return false;
        }

        return false;
    }

    protected virtual bool OnInputDown(Vector2 __pos)
    {
        return false;
    }

    protected virtual bool OnInputDrag(Vector2 __pos, Vector2 __delta)
    {
        return false;
    }

    protected virtual void OnInputUp(Vector2 __pos)
    {
    }

    public void CacheDepth()
    {
        // The reported depth is copied from inputDepth here.
        depth = inputDepth;
    }
}
