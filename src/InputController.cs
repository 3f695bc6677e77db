/*
 * Gathers each frame's Unity touches, remote RPInput touches and generated random touches into a
 * fixed 20-slot queue, then offers every event to registered handlers in depth order until one
 * returns true. The handler list is rebuilt every frame: from the stack of pushed InputGroups if
 * it has any, otherwise from every registered group, plus the default handlers unless a visited
 * group blocks them. A static lock count and the allowInput flag stop dispatch without stopping
 * random-input simulation. InputControllerUpdater calls Update once per frame, and the instance is
 * created lazily on first access. Pushing a group first sends LostFocus to the handlers that are
 * active at that moment.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using ValneZo;

[ExcludeFromHandlerList]
public class InputController
{
    //the expected number of touches is 5, but we reserve some more space to avoid useless allocs when junk input occurs
    private InputEventData[] _inputQueue = new InputEventData[20];
	
	//when the input is suppressed, number of suppression calls
	static int _lock = 0;
    /// <summary>
    /// Update returns early while this is false, whatever the lock count is.
    /// </summary>
    [Obsolete("Use PushLock/PopLock instead for better cooperation with multiple places which may request an input lock. Using this method will overwrite whatever someone else set before.")]
    public static bool allowInput { get { return _allowInput; } set { _allowInput = value; } }
    static bool _allowInput = true;

    public static int locks { get { return _lock; } }

    /// <summary>
    /// Each PushLock needs a matching PopLock; Update dispatches nothing while the count is above
    /// zero.
    /// </summary>
    public static void PushLock()
    {
        _lock++;
        if(SingletonSpawnBehaviour<InputControllerUpdater>.IsInstanced && SingletonSpawnBehaviour<InputControllerUpdater>.Instance.isDebug)
            Debug.Log("PushLock: " + _lock);
    }

    public static void PopLock()
    {
        _lock--;
        if(SingletonSpawnBehaviour<InputControllerUpdater>.IsInstanced && SingletonSpawnBehaviour<InputControllerUpdater>.Instance.isDebug)
            Debug.Log("PopLock: " + _lock);

        // An extra PopLock is logged and the count is clamped back to 0, so it cannot cancel out a
        // later push.
        if (_lock < 0)
        {
            Debug.LogError("InputController lock negative: " + _lock + "! PushLock/PopLock mismatch!");
            _lock = 0;
        }
    }
    /// <summary>
    /// Holds the result of the most recent PerformEvent call in Update, so after a frame it
    /// reflects only the last handler asked.
    /// </summary>
    bool _didProcessInput = false;

    static InputController _instance;

	/// <summary>
	/// Set only while a handler runs; between calls it holds index -1, Vector2.zero and
	/// InputEvent.None.
	/// </summary>
	private InputEventData _currentInput;
	/// <summary>
	/// Groups registered by InputGroupComponent; used only while no group is pushed.
	/// </summary>
	List<InputGroup> _inputGroups = new List<InputGroup>();

    /// <summary>
    /// Counts frames that got past the allowInput and lock checks, not every Update call.
    /// </summary>
    int _frame = 0;

    /// <summary>
    /// Stack of pushed groups, with the top at the end of the list.
    /// </summary>
    List<InputGroup> _inputHandlers = new List<InputGroup>();
    List<InputHandler> _defaultHandlers = new List<InputHandler>();
    /// <summary>
    /// Cleared lists are reused so building the handler list each frame does not allocate.
    /// </summary>
    Stack<List<InputHandler>> _tmpInputHandlerListCache = new Stack<List<InputHandler>>();

    public delegate bool InputHandlerDelegate(InputEvent __event, Vector2 __pos);

    [Serializable]
    public class InputHandler
    {
        public InputHandlerDelegate handler;
        public Func<InputEventData, bool> eventHandler;
        public ValneZo.IInputDepth depth;
        public InputHandler(InputHandlerDelegate __handler, ValneZo.IInputDepth __depth) { handler = __handler; depth = __depth; }
        public InputHandler(Func<InputEventData, bool> __handler, ValneZo.IInputDepth __depth) { eventHandler = __handler; depth = __depth; }

        public bool PerformEvent(InputEventData inputEventData)
        {
            // The legacy handler delegate wins when both are set; a handler with neither reports
            // false.
            bool value = false;
            if (handler != null)
                value = handler(inputEventData.type, inputEventData.pos);
            else if (eventHandler != null)
                value = eventHandler(inputEventData);
            return value;
        }
    }

    List<InputHandler> AllocInputHandlerList()
    {
        if (_tmpInputHandlerListCache.Count == 0)
        {
            Debug.Log("Allocating new InputHandler list");
            return new List<InputHandler>();
        }
        else
            return _tmpInputHandlerListCache.Pop();
    }

    void FreeInputHandlerList(List<InputHandler> __list)
    {
        // Clearing before pooling keeps references to handlers out of the cache.
        __list.Clear();
        _tmpInputHandlerListCache.Push(__list);
    }

    public int frame { get { return _frame; } }

    public static void Clear()
    {
        // Drops all groups, handlers and random inputs; the static lock count and allowInput are
        // kept.
        _instance = new InputController();
    }

    public static InputController Instance { get {
            if (_instance == null)
                _instance = new InputController();
            return _instance;
    } }

    public void Register(InputGroup __group)
    {
        _inputGroups.Add(__group);
    }

    public void Deregister(InputGroup __group)
    {
        _inputGroups.Remove(__group);
    }

    [Obsolete("This method is not used anymore. Use Register(Func<InputEventData, bool>)")]
    public InputGroup Register(InputHandlerDelegate __handler, ValneZo.IInputDepth __depth, GameObject __gameObject)
    {
        // With no InputGroupComponent found, nothing is registered and null is returned.
        var group = __gameObject.GetComponentInParents<InputGroupComponent>();
        if (group == null)
            return null;

        SingletonSpawnBehaviour<InputControllerUpdater>.Instantiate();
        group.inputGroup.Register(new InputHandler(__handler, __depth));
        return group.inputGroup;
    }
    
    public InputGroup Register(Func<InputEventData, bool> __handler, ValneZo.IInputDepth __depth, GameObject __gameObject)
    {
        var group = __gameObject.GetComponentInParents<InputGroupComponent>();
        if (group == null)
            return null;

        // Makes sure the updater singleton exists, so Update will run.
        SingletonSpawnBehaviour<InputControllerUpdater>.Instantiate();
        group.inputGroup.Register(new InputHandler(__handler, __depth));
        return group.inputGroup;
    }

    public InputGroup RegisterGroupOrDefault(Func<InputEventData, bool> __handler, ValneZo.IInputDepth __depth, GameObject __gameObject)
    {
        // On fallback the handler goes to the default list but null is still returned, so a later
        // DeregisterGroupOrDefault with that null removes it from the default list again.
        var group = Register(__handler, __depth, __gameObject);
        if(group == null)
            Register(__handler, __depth);
        return group;
    }

    [Obsolete("This method is not used anymore. Use Register(Func<InputEventData, bool>)")]
    public InputHandler Register(InputHandlerDelegate __handler, ValneZo.IInputDepth __depth)
    {
        SingletonSpawnBehaviour<InputControllerUpdater>.Instantiate();
        var handler = new InputHandler(__handler, __depth);
        _defaultHandlers.Add(handler);
        return handler;
    }

    public InputHandler Register(Func<InputEventData, bool> __handler, ValneZo.IInputDepth __depth)
    {
        SingletonSpawnBehaviour<InputControllerUpdater>.Instantiate();
        var handler = new InputHandler(__handler, __depth);
        _defaultHandlers.Add(handler);
        return handler;
    }
    [Obsolete("This method is not used anymore. Use Deregister(Func<InputEventData, bool>)")]
    public bool Deregister(InputHandlerDelegate __handler, InputGroup __layer)
    {
        if (__layer != null)
            return __layer.Deregister(__handler);
        else
            return Deregister(__handler);
    }

    public bool Deregister(Func<InputEventData, bool> __handler, InputGroup __layer)
    {
        // A null group is logged as an error, but removal from the default list is still
        // attempted.
        if (__layer != null)
            return __layer.Deregister(__handler);
        else
        {
            Debug.LogError("Could not deregister an input from the InputGroup");
            return Deregister(__handler);
        }
            
    }

    public bool DeregisterGroupOrDefault(Func<InputEventData, bool> __handler, InputGroup __layer)
    {
        if (__layer != null)
            return __layer.Deregister(__handler);
        else
            return Deregister(__handler);

    }

    public bool Deregister(InputHandler __handler)
    {
        return _defaultHandlers.Remove(__handler);
    }

    public bool Deregister(InputHandlerDelegate __handler)
    {
        // Matches by delegate equality and removes only the first match.
        int index = _defaultHandlers.FindIndex(o => o.handler == __handler);
        if (index >= 0)
        {
            _defaultHandlers.RemoveAt(index);
            return true;
        }
        return false;
    }

    public bool Deregister(Func<InputEventData, bool> __handler)
    {
        int index = _defaultHandlers.FindIndex(o => o.eventHandler == __handler);
        if (index >= 0)
        {
            _defaultHandlers.RemoveAt(index);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Number of simulated touches to keep alive at once; the updater overwrites it every frame.
    /// </summary>
    public int enableRandomInputs = 0;
    Queue<int> _randomInputFreeIDs;
    struct RandomInput {
        public InputEvent phase;
        public Vector2 position;
        public int fingerId;
        public Vector2 startPosition;
        public Vector2 endPosition;
        public float endTime;
        /// <summary>
        /// Seconds remaining; counts down from endTime, and the touch ends when it reaches 0.
        /// </summary>
        public float time;
    }

    List<RandomInput> _randomInputs = new List<RandomInput>();

    public const int INPUTINDEX_MOUSE = 100;
    public const int INPUTINDEX_MOUSE1 = 101;
    public const int INPUTINDEX_MOUSE2 = 102;
    public const int INPUTINDEX_RANDOM_MIN = 1000;
    /// <summary>
    /// Random finger IDs run from 1000 to 1050 inclusive, so at most 51 random touches exist at
    /// once.
    /// </summary>
    public const int INPUTINDEX_RANDOM_MAX = 1050;
    public const float MAX_RANDOM_INPUT_TIME = 0.3f;
    public const double RANDOM_INPUT_DRAG_CHANCE = 0.1;
    /// <summary>
    /// The fixed seed gives the same sequence of random touches for the same sequence of calls,
    /// including after Clear creates a new instance.
    /// </summary>
    System.Random _rng = new System.Random(1000);
    System.Diagnostics.Stopwatch _randomTimer;

    void InitRandomInputIDs()
    {
        // Filled only once; IDs come back to the queue when their touch ends.
        if (_randomInputFreeIDs == null)
        {
            _randomInputFreeIDs = new Queue<int>();
            for (int i = INPUTINDEX_RANDOM_MIN; i <= INPUTINDEX_RANDOM_MAX; i++)
                _instance._randomInputFreeIDs.Enqueue(i);
        }
    }

	public void Update(bool isDebug = false)
	{
		// Random touches are advanced and generated before the lock checks, so they keep running
		// while input is locked but are not dispatched.
		if (_randomInputs.Count > 0 || enableRandomInputs > 0)
		{
			UpdateRandomInputs();
		}
		if (enableRandomInputs > 0)
		{
			GenerateRandomInputs();
		}

        if (!_allowInput)
            return;
		//if the input is suppressed, don't do anything
        if (_lock > 0)
            return;

		int inputCount = 0;
        _frame = _frame + 1;
		// Began maps to Down, Ended and Canceled map to Up, and every other phase maps to Hold;
		// touches past the 20th slot are dropped.
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
                Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began)
				{
					if (inputCount < _inputQueue.Length)
					{
						_inputQueue[inputCount].type = InputEvent.Down;
						_inputQueue[inputCount].pos = touch.position;
						_inputQueue[inputCount].index = touch.fingerId;
						inputCount++;
					}
				}
				else if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				{
					if (inputCount < _inputQueue.Length)
					{
						_inputQueue[inputCount].type = InputEvent.Hold;
						_inputQueue[inputCount].pos = touch.position;
						_inputQueue[inputCount].index = touch.fingerId;
						inputCount++;
					}
				}
				else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					if (inputCount < _inputQueue.Length)
					{
						_inputQueue[inputCount].type = InputEvent.Up;
						_inputQueue[inputCount].pos = touch.position;
						_inputQueue[inputCount].index = touch.fingerId;
						inputCount++;
					}
				}
			}
		}
		// Touches from the remote touch device (RPInput), mapped as the touches above.
		for (int i = 0; i < RPInput.touchCount && inputCount < _inputQueue.Length; i++)
		{
			RPTouch touch = RPInput.GetTouch(i);
			// Same phase mapping as Unity touches, sharing the remaining queue slots.
			_inputQueue[inputCount].type = touch.phase == TouchPhase.Began ? InputEvent.Down : (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) ? InputEvent.Up : InputEvent.Hold;
			_inputQueue[inputCount].pos = touch.position;
			_inputQueue[inputCount].index = touch.fingerId;
			inputCount++;
		}
		//check the random inputs for input
		for (int i = 0; i < _randomInputs.Count; i++)
		{
			if (inputCount < _inputQueue.Length)
			{
				var touch = _randomInputs[i];
				_inputQueue[inputCount].type = touch.phase;
				_inputQueue[inputCount].pos = touch.position;
				_inputQueue[inputCount].index = touch.fingerId;
				inputCount++;
			}
		}
		
		_didProcessInput = false;
        var handlers = AllocInputHandlerList();
        bool processDefaultHandlers = true;
		// Pushed groups are walked from the top down and the walk stops after a blocking group.
		// Example: stack [A, B(blocking), C] collects C then B, and A is skipped. Any group
		// visited with blockDefaultHandlers drops the default handlers.
		if (_inputHandlers.Count > 0)
		{
			//the last group contains all other layers
			for (int currentLayer = _inputHandlers.Count - 1; currentLayer >= 0; --currentLayer)
			{
				for (int i = 0; i < _inputHandlers[currentLayer].handlers.Count; i++)
				{
					handlers.Add(_inputHandlers[currentLayer].handlers[i]);
				}
                if(_inputHandlers[currentLayer].blockDefaultHandlers)
                    processDefaultHandlers = false;
				if (_inputHandlers[currentLayer].blocking == true)
					break;
			}
		}
		else
		{
			// With no pushed group, every registered group contributes, and blocking flags are
			// ignored.
			for (int currentLayer = 0; currentLayer < _inputGroups.Count; ++currentLayer)
			{
				for (int i = 0; i < _inputGroups[currentLayer].handlers.Count; i++)
				{
					handlers.Add(_inputGroups[currentLayer].handlers[i]);
				}
			}
		}
		//no need to add them if the input already got eaten
        if (processDefaultHandlers)
        {
            for (int i = 0; i < _defaultHandlers.Count; i++)
            {
                handlers.Add(_defaultHandlers[i]);
            }
        }

        // Depths are cached only when there is an event, and sorted ascending so the lowest depth
        // is asked first. List.Sort is unstable, so equal depths have no fixed order.
        if (inputCount > 0)
        {
            for (int i = 0; i < handlers.Count; i++)
                handlers[i].depth.CacheDepth();

            handlers.Sort((a, b) => a.depth.depth.CompareTo(b.depth.depth));
        }

        // Each event goes to the handlers in sorted order; the first handler that returns true
        // stops that event, and the next event starts again from the first handler.
        for (int inputIndex = 0; inputIndex < inputCount; ++inputIndex)
        {
            //ask all listeners once for each event
            for (int i = 0; i < handlers.Count; i++)
            {
                // Handlers read currentEvent during the call, e.g. to get the input index.
                _currentInput = _inputQueue[inputIndex];
                if(isDebug)
                    DebugCurrentInput();
				_didProcessInput = handlers[i].PerformEvent(_inputQueue[inputIndex]);
                // Cleared after every call, so currentEvent is empty outside a handler callback.
                _currentInput.index = -1;
                _currentInput.pos = Vector2.zero;
                _currentInput.type = InputEvent.None;
				if (_didProcessInput)
				{
                    if(SingletonSpawnBehaviour<InputControllerUpdater>.Instance.isDebug)
					    Debug.Log("Handling event: " + _inputQueue[inputIndex].type + " on " + handlers[i].depth + " at " + Time.time, handlers[i].depth as Component);
					break;//halt if the handler processed the event
				}
            }
        }
        FreeInputHandlerList(handlers);
    }

    void DebugCurrentInput()
    {
        // Down and Up draw squares and Hold draws a sphere at the world position; other event
        // types draw nothing.
        switch (_currentInput.type)
        {
            case InputEvent.Down:
                DebugGUI.WritePositionSquare(SpriteCamera.ScreenToWorldPoint((Vector3)_currentInput.pos), Vector3.one * 3f);
                break;
            case InputEvent.Hold:
                DebugGUI.WritePositionSphere(SpriteCamera.ScreenToWorldPoint((Vector3)_currentInput.pos), 3f);
                break;
            case InputEvent.Up:
                DebugGUI.WritePositionSquare(SpriteCamera.ScreenToWorldPoint((Vector3)_currentInput.pos), Vector3.one * 3f);
                break;
        }
    }

    void UpdateRandomInputs() 
	{
		if (_randomTimer == null)
		{
			_randomTimer = new System.Diagnostics.Stopwatch();
			_randomTimer.Start();
		}
		// The stopwatch measures real elapsed time between calls, independent of Unity's time
		// scale.
		float dt = (float)_randomTimer.Elapsed.TotalSeconds;
		_randomTimer.Reset();
		_randomTimer.Start();
		for (int i = 0; i < _randomInputs.Count; i++)
		{
			var randomInput = _randomInputs[i];
			// A touch was dispatched as Up on the previous frame, so it is removed now and its ID
			// is returned to the pool.
			if (randomInput.phase == InputEvent.Up)
			{
				_randomInputFreeIDs.Enqueue(randomInput.fingerId);
				_randomInputs.RemoveAt(i);
				// Steps back so the element shifted into this slot is not skipped.
				i--;
			}
			else
			{
				randomInput.time -= dt;
				if (randomInput.endTime > 0f)
				{
					// t goes from 0 to 1 as time falls from endTime to 0. Example: endTime 0.2 and
					// time 0.15 give t = 0.25, so the position is a quarter of the way to
					// endPosition.
					float t = Mathf.InverseLerp(randomInput.endTime, 0f, randomInput.time);
					randomInput.position = Vector2.Lerp(randomInput.startPosition, randomInput.endPosition, t);
				}
				if (randomInput.phase == InputEvent.Down)
					randomInput.phase = InputEvent.Hold;
				// Checked after the Down to Hold change, so a touch whose time has already run out
				// goes straight from Down to Up.
				if (randomInput.time <= 0f)
					randomInput.phase = InputEvent.Up;
                //important, RandomInput is a struct, so the modified copy has to be written back
                _randomInputs[i] = randomInput;
            }
		}
	}

    void GenerateRandomInputs()
    {
        InitRandomInputIDs();
        // Adds at most one touch per call, so the count climbs toward enableRandomInputs one frame
        // at a time.
        if (_randomInputs.Count < enableRandomInputs && _randomInputFreeIDs.Count > 0)
        {
			var randomInput = new RandomInput();
			randomInput.startPosition = new Vector2((float)(_rng.NextDouble() * Screen.width), (float)(_rng.NextDouble() * Screen.height));
			// About one touch in ten moves to a second random point; the rest stay where they
			// started.
			if (_rng.NextDouble() <= RANDOM_INPUT_DRAG_CHANCE)
				randomInput.endPosition = new Vector2((float)(_rng.NextDouble() * Screen.width), (float)(_rng.NextDouble() * Screen.height));
			else
				randomInput.endPosition = randomInput.startPosition;
			// Lifetime is somewhere in [0, 0.3) seconds; a zero lifetime skips interpolation and
			// ends on the next update.
			randomInput.endTime = (float)_rng.NextDouble() * MAX_RANDOM_INPUT_TIME;
			randomInput.time = randomInput.endTime;
			randomInput.phase = InputEvent.Down;
			randomInput.fingerId = _randomInputFreeIDs.Dequeue();
			randomInput.position = randomInput.startPosition;
			_randomInputs.Add(randomInput);
		}
	}

    /// <summary>
    /// Writes mouse events into the queue starting at slot _currentInput and returns the new count.
    /// Down takes precedence over a held button, and an Up can follow a Down in the same call.
    /// Hover is written only when nothing else was written and a slot is free.
    /// </summary>
    int RegularMouseButton(bool isDown, bool isButton, bool isUp, bool isHover, int _currentInput, Vector2 pos, int index)
	{
		bool saveInput = false;
		if (isDown)
		{
			if (_currentInput < _inputQueue.Length)
			{
				_inputQueue[_currentInput].type = InputEvent.Down;
				_inputQueue[_currentInput].pos = pos;
				_inputQueue[_currentInput].index = index;
				_currentInput++;
				saveInput = true;
			}
		}
		else if (isButton)
		{
			if (_currentInput < _inputQueue.Length)
			{
				_inputQueue[_currentInput].type = InputEvent.Hold;
				_inputQueue[_currentInput].pos = pos;
				_inputQueue[_currentInput].index = index;
				_currentInput++;
				saveInput = true;
			}
		}
		if (isUp)
		{
			if (_currentInput < _inputQueue.Length)
			{
				_inputQueue[_currentInput].type = InputEvent.Up;
				_inputQueue[_currentInput].pos = pos;
				_inputQueue[_currentInput].index = index;
				_currentInput++;
				saveInput = true;
			}
		}
		if (!saveInput && isHover)
		{
			if (_currentInput < _inputQueue.Length)
			{
				_inputQueue[_currentInput].type = InputEvent.Hover;
				_inputQueue[_currentInput].pos = pos;
				_inputQueue[_currentInput].index = index;
				_currentInput++;
			}
		}

		return _currentInput;
	}

    /// <summary>
    /// Builds the handler list the same way as Update, but does not sort by depth and does not stop
    /// early, so every collected handler receives LostFocus with index -1.
    /// </summary>
    void SendLostFocusEvent()
    {
        var handlers = AllocInputHandlerList();
        bool processDefaultHandlers = true;
        if (_inputHandlers.Count > 0)
        {
            //the last group contains all other layers
            for (int currentLayer = _inputHandlers.Count - 1; currentLayer >= 0; --currentLayer)
            {
                for (int i = 0; i < _inputHandlers[currentLayer].handlers.Count; i++)
                {
                    handlers.Add(_inputHandlers[currentLayer].handlers[i]);
                }
                if (_inputHandlers[currentLayer].blockDefaultHandlers)
                    processDefaultHandlers = false;
                if (_inputHandlers[currentLayer].blocking == true)
                    break;
            }
        }
        else
        {
            for (int currentLayer = 0; currentLayer < _inputGroups.Count; ++currentLayer)
            {
                for (int i = 0; i < _inputGroups[currentLayer].handlers.Count; i++)
                {
                    handlers.Add(_inputGroups[currentLayer].handlers[i]);
                }
            }
        }
        //no need to add them if the input already got eaten
        if (processDefaultHandlers)
        {
            for (int i = 0; i < _defaultHandlers.Count; i++)
            {
                handlers.Add(_defaultHandlers[i]);
            }
        }
        var prevEvent = _currentInput;
        for (int i = 0; i < handlers.Count; i++)
        {
            _currentInput.index = -1;
            _currentInput.pos = Vector2.zero;
            _currentInput.type = InputEvent.LostFocus;
            handlers[i].PerformEvent(_currentInput);
        }
        // Restores currentEvent, so a push made from inside a handler does not change what that
        // handler reads afterwards.
        _currentInput = prevEvent;
        FreeInputHandlerList(handlers);

    }
    public void PushGroup(InputGroup __group)
    {
        // LostFocus goes to the handlers active before the new group is added, so they can end any
        // input they are tracking.
        SendLostFocusEvent();
        _inputHandlers.Add(__group);
    }
    public void PopGroup(InputGroup __group)
    {
        if (_inputHandlers.Count == 0)
        {
            Debug.LogError("Tried to pop inputhandler, but nothing on stack!");
            return;
        }
        // Removes the given group wherever it sits, not only from the top, and sends no LostFocus.
        _inputHandlers.Remove(__group);
    }

    public void Push()
    {
        Debug.Log("InputController::Push depth  NO-OP!");
    }

    public void Pop()
    {
        Debug.LogWarning("InputController::Pop NO-OP!");
    }

    public InputEventData currentEvent { get { return _currentInput; } }
    public bool didProcessInput { get { return _didProcessInput; } }

    /// <summary>
    /// Counts only Unity touches; remote and random touches are not included.
    /// </summary>
    public static int touchCount { get {
        if (InputController.Instance == null)
            return 0;
        else
            return Input.touchCount;
    } }

}
