using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Single scene-independent hub that maps event names to handler lists and calls them in the order
/// they were added.
/// </summary>
public class EventDispatcher : MonoBehaviour {
    private struct EventHandlerPair {
        public string eventName;
        public EventHandler handler;
        public EventHandlerPair(string __eventName, EventHandler __handler) {
            eventName = __eventName;
            handler = __handler;
        }
    }
    
    public delegate void EventHandler(string __ei, object __param);

    public bool debug = false;

    #region Instancing 
    
    private static EventDispatcher _Instance = null;
    public static EventDispatcher Instance {
        get {
            // dontCreate is set before the GameObject is built, so the hub is created at most
            // once; once it is destroyed, Instance returns null rather than building another.
            if(!IsInstanced && !dontCreate) {
                dontCreate = true;
                GameObject go = new GameObject("_EventDispatcher");
                // Kept across scene loads so handlers registered in one scene still receive events
                // sent from the next.
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<EventDispatcher>();
            }
            return _Instance;
        }
    }

    private static bool IsInstanced{ get { return _Instance != null; } }

    #endregion

    // Not thread safe.
    private EventHandlerPair _currentHandler = new EventHandlerPair(null, null);
    private List<EventHandler> _dispatchingHandlers = new List<EventHandler>();
    private Dictionary<string, List<EventHandler>> _handlerMap = new Dictionary<string, List<EventHandler>>();
    private int _callDepth = 0;

    #region Adding/Removing Handlers
	
    private void _AddHandler(string __ei, EventHandler __handler) {
        if(!_handlerMap.TryGetValue(__ei, out List<EventHandler> handlerList)) {
            handlerList = new List<EventHandler>();
            _handlerMap.Add(__ei, handlerList);
        }
        
        // Duplicates are not checked: adding the same handler twice makes it run twice per event.
        handlerList.Add(__handler);
    }

    // <param name="__ei">Event Identifier, an arbitrary string.</param>
    // <param name="__handler">Method to dispatch event to.</param> 
    public static void AddHandler(string __ei, EventHandler __handler) {
		Instance._AddHandler(__ei, __handler);
	}

    private static bool dontCreate = false;

    private void _RemoveHandler(string __ei, EventHandler __handler) {
        if(_handlerMap.TryGetValue(__ei, out List<EventHandler> handlerList)) {
            handlerList.Remove(__handler);
		}
	}

    // <param name="__ei">Event Identifier, an arbitrary string.</param>
    // <param name="__handler">Method to remove handler for.</param> 
    public static void RemoveHandler(string __ei, EventHandler __handler) {
        // Skips the lazy creation in Instance so removing a handler never builds a hub just to
        // remove from it.
        if(!IsInstanced){return;}
        
        Instance._RemoveHandler(__ei, __handler);
	}

    // Call this from within an event handler.
    public static void RemoveCurrentHandler() {
        if(!IsInstanced){return;}
        
        Instance._RemoveCurrentHandler();
	}

    private void _RemoveCurrentHandler() {
        // Both fields are null outside a dispatch, which marks that no handler is running.
        if(_currentHandler.eventName == null || _currentHandler.handler == null) {
            Debug.LogError("Currently not in a handler, use RemoveHandler instead!");
            return;
        }

        _RemoveHandler(_currentHandler.eventName, _currentHandler.handler);
	}

    public static void SendEvent(string __ei, object __param = null) {
        Instance._SendEvent(__ei, __param);
    }

    private void _SendEvent(string __ei, object __param) {
        if(!_handlerMap.TryGetValue(__ei, out List<EventHandler> handlerList)){ return; }

        // For efficiency, we use a reused list when we can.  It is too risky and not worth the effort
        // to use the reused list for recursive conditions so we detect that and fall back to a new list
        // being allocated each time.
        List<EventHandler> dispatchingHandlerList;
        // The shared list is reused only at the outer level; a nested SendEvent from inside a
        // handler gets its own list so the outer loop's snapshot is not cleared under it.
        if (_callDepth == 0) {
            dispatchingHandlerList = _dispatchingHandlers;
            dispatchingHandlerList.Clear();
        } else {
            dispatchingHandlerList = new List<EventHandler>();
            Debug.Log("Calldepth > 0, allocating memory");
        }
				
        _callDepth++;
				

        // Copy the list of handlers to avoid list modified exception
        // if one of the handlers unregister themselves.
        for(int i=0; i<handlerList.Count; i++) {
            dispatchingHandlerList.Add(handlerList[i]);
		}
						
        if (debug) {
            Debug.Log("Sending event '"+__ei+"' to "+dispatchingHandlerList.Count+" receivers");
        }

        for(int i=0; i<dispatchingHandlerList.Count; i++) {
            EventHandler handler = dispatchingHandlerList[i];

            _currentHandler.eventName = __ei;
            _currentHandler.handler = handler;

            // An exception thrown here skips the depth decrement and the current-handler reset, so
            // later sends keep allocating and RemoveCurrentHandler may target the wrong pair.
            handler(__ei, __param);

            // After a nested dispatch returns, the outer handler's pair is already null, so
            // RemoveCurrentHandler called after a nested SendEvent logs an error instead of
            // removing.
            _currentHandler.eventName = null;
            _currentHandler.handler = null;
		}

        _callDepth--;
        dispatchingHandlerList.Clear();
	}
	
    public static void Clear() {
        if(!IsInstanced){return;}
        // Resets every piece of dispatch state along with the handlers.
        _Instance._currentHandler = new EventHandlerPair(null, null);
        _Instance._dispatchingHandlers = new List<EventDispatcher.EventHandler>();
		_Instance._callDepth = 0;
        _Instance._handlerMap.Clear();
	}
	
    #endregion
}
