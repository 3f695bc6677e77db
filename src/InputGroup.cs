/*
 * A list of handlers plus flags that InputController reads when it builds the handler order.
 * blocking stops the walk down the pushed-group stack at this group, and blockDefaultHandlers
 * keeps the default handlers out.
 */
using System;
using System.Collections.Generic;

public class InputGroup
{
    List<InputController.InputHandler> _handlers = new List<InputController.InputHandler>();
	public bool blocking = false;
	public bool blockDefaultHandlers = false;//set this when the layer is eating input -- otherwise this can lead to hard to debug issues.

    public List<InputController.InputHandler> handlers { get { return _handlers; } }

    public void Register(InputController.InputHandler __handler)
    {
        _handlers.Add(__handler);
    }
    [Obsolete("Use Deregister(Func<InputEventData, bool> __handler)")]
    public bool Deregister(InputController.InputHandlerDelegate __handler)
    {
        int index = _handlers.FindIndex(o => o.handler == __handler);
        if (index >= 0)
        {
            _handlers.RemoveAt(index);
            return true;
        }
        return false;
    }

    public bool Deregister(Func<InputEventData, bool> __handler)
    {
        // Matches by delegate equality and removes only the first matching entry.
        int index = _handlers.FindIndex(o => o.eventHandler == __handler);
        if (index >= 0)
        {
            _handlers.RemoveAt(index);
            return true;
        }
        return false;
    }
}
