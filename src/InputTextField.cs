/*
 * Mirrors text typed on the platform touch-screen keyboard onto a BitmapText, masking password
 * input and showing placeholder text when empty and not being edited. Open, usually registered as
 * the button handler by InitializeButton, opens the keyboard and claims GUIUtility.hotControl with
 * this object's hash code. Update then polls the keyboard every frame while it is visible and
 * passes its text through UpdateText, SetText and SetBitmapText. When the keyboard reports done,
 * or disappears after having been visible, FinishedTyping releases hotControl, redraws the text,
 * sends the optional enter event and raises onFinished. SetLocked(true) makes Open do nothing.
 */
using System;
using UnityEngine;
using ValneZo;

public class InputTextField : StretchableBehaviour
{
    [SerializeField] private InputButton _openKeyboardButton;
    [SerializeField] private BitmapText _bitmapText;
    [SerializeField] private InputTextField _previousField;
    [SerializeField] private InputTextField _nextField;

    [SerializeField] private string _emptyText = string.Empty;
    [SerializeField] private string _enterKeyEvent;

    [SerializeField] private ValneZo.TouchScreenKeyboardType _type;
    [SerializeField] private bool _isAutoCorrect;
    [SerializeField] private bool _isMultiLine;
    [SerializeField] private bool _isPassword;

    [SerializeField] private bool _isAlert;
    /// <summary>
    /// How many trailing characters stay readable while a password is typed; opening and finishing
    /// call SetText with 0, so the whole password is masked then.
    /// </summary>
    [SerializeField] private int _passwordTrailingCharacter = 1;
    [SerializeField] private string _caretCharacter = "_";
    [SerializeField] private string _passwordCharacter = "*";
    /// <summary>
    /// Captured from the BitmapText in Awake and used whenever the keyboard is not visible for this
    /// field.
    /// </summary>
    private Color _defaultTextColor;

    [SerializeField] private int _maxCharacters = 16;
    [SerializeField] private int _maxVisibleCharacters = 16;

    [SerializeField] private Color _selectedTextColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    [SerializeField] private Color _emptyTextColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    private float _lastInputTime = -1.0f;
    private float _lastCaretBlinkTime = -1.0f;
    private float _lastTimeDeleted;
    private bool _isCaretShowing;
    private string _text;

    private const float caretBlinkPulseTime = 0.4f;
    private const float backspaceKeyHeldPulseTime = 0.1f;

    private int _cursorPosition;

    private bool locked;

    public event Action<InputTextField> onStarted;
    public event Action<InputTextField> onFinished;
    public event Action<InputTextField> onTextUpdated;

    public InputButton button
    {
        get
        {
            return _openKeyboardButton;
        }
        set
        {
            _openKeyboardButton = value;
            InitializeButton();
        }
    }

    public Color selectedTextColor
    {
        get { return _selectedTextColor; }
        set { _selectedTextColor = value; }
    }

    public Color defaultTextColor
    {
        get { return _defaultTextColor; }
        set{ _defaultTextColor = value; }
    }

    public Color emptyTextColor
    {
        get { return _emptyTextColor; }
        set { _emptyTextColor = value; }
    }

    public bool isOpen { get; set; }

    public void SetLocked(bool locking)
    {
        locked = locking;
    }

    public string text
    {
        get
        {
            return _text;
        }
        private set
        {
            // Keeps only the first _maxCharacters characters, so with 16 a 20-character string
            // loses its last 4; null is stored as is.
            if (value != null && value.Length > _maxCharacters)
            {
                _text = value.Substring(0, _maxCharacters);
            }
            else
            {
                _text = value;
            }
        }
    }

    public void ResetCursor()
    {
        // Puts the cursor after the last character of the stored text.
        _cursorPosition = text.Length;
    } 

    protected bool isVisible
    {
        // True only while this field owns hotControl, which Open sets to this hash code and
        // FinishedTyping clears to 0.
        get { return GUIUtility.hotControl == GetHashCode(); }
    }

    public void Reset()
    {
        // Fills both references from components on the same GameObject when the component is reset
        // in the editor.
        _openKeyboardButton = GetComponent<InputButton>();
        _bitmapText = GetComponent<BitmapText>();
    }

    public override void Awake()
    {
        base.Awake();
        if (_bitmapText != null)
        {
            // The initial text goes through the truncating setter, and the color must be read
            // before SetText, because SetBitmapText overwrites _bitmapText.color.
            text = _bitmapText.text;
            defaultTextColor = _bitmapText.color;
            SetText(text, 0);
        }

        // TouchScreenKeyboard.Open needs Unity's own keyboard type, so the serialized type is
        // converted once here.
        _keyboardType = TouchScreenKeyboardTypeTranslate.TranslateType(_type);
    }

    public void Start()
    {
        InitializeButton();
    }

    private bool _isToggleButton;

    private void InitializeButton()
    {
        if (_openKeyboardButton != null)
        {
            // A toggle-type button is shown toggled while the keyboard is open and untoggled again
            // in FinishedTyping.
            _isToggleButton = _openKeyboardButton.type == InputButton.ButtonType.Toggle;
            _openKeyboardButton.SetHandler(Open);
        }
    }

    public void Open()
    {
        if (locked)
        {
            return;
        }

        isOpen = false;

        if(onStarted != null)
        {
            onStarted(this);
        }

        // The keyboard starts filled with the current text and shows _emptyText as its
        // placeholder.
        _keyboard = TouchScreenKeyboard.Open(text, _keyboardType, _isAutoCorrect, _isMultiLine, _isPassword, _isAlert, _emptyText);
        // Claiming hotControl is what lets IsKeyboardVisible, and so Update, treat this field as
        // the one being edited.
        GUIUtility.hotControl = GetHashCode();
        SetText(text, 0);
        if (_isToggleButton)
        {
            _openKeyboardButton.isToggled = true;
        }
    }

    private bool _wasVisible = false;

    public void Focus()
    {
        Open();
    }

    public void UpdateText(string text, bool __resetCursor = true)
    {
        DebugLog(string.Format("Update text '{0}' ({1})", text, text != null ? text.Length : 0));

        _lastInputTime = Time.time;
        // Compared before the assignment, so onTextUpdated fires only on frames where the keyboard
        // text differs from the stored text, even though UpdateTouchKeyboard calls this every
        // frame.
        var changed = 0 != this.text.CompareTo(text);

        this.text = text;
        // While typing, the last _passwordTrailingCharacter characters stay readable in password
        // mode.
        SetText(this.text, _passwordTrailingCharacter);
        
        if (onTextUpdated != null && changed)
        {
            onTextUpdated(this);
        }

        if(__resetCursor)
        {
            ResetCursor();
        }
    }

    /// <summary>
    /// Only non-empty password text is masked; empty or null text goes straight to SetBitmapText so
    /// its placeholder rule can apply.
    /// </summary>
    private void SetText(string text, int trailingRealCharacters)
    {
        DebugLog(string.Format("SetText '{0}' ({1}) ({2})", text, text != null ? text.Length : 0, trailingRealCharacters));

        if (_isPassword)
        {
            if (!string.IsNullOrEmpty(text))
            {
                ReplaceTextWithStars(text, trailingRealCharacters);
            }
            else
            {
                SetBitmapText(text);
            }
        }
        else
        {
            SetBitmapText(text);
        }
    }

    private void ReplaceTextWithStars(string text, int trailingRealCharacters)
    {
        var textLength = text.Length;
        // When the readable tail covers the whole text nothing is masked, so a one-character
        // password with a tail of 1 shows that character.
        if (trailingRealCharacters >= textLength)
        {
            DebugLog(string.Format("trailing characters ({0}) is larger or equal to {1} ({2}) length", trailingRealCharacters, text, textLength));
            SetBitmapText(text);
        }
        else
        {
            var displayText = string.Empty;

            // For "secret" with a tail of 1: five password characters, then "t", giving "*****t".
            for (var i = 0; i < textLength - trailingRealCharacters; i++)
            {
                displayText += _passwordCharacter;
            }

            if (trailingRealCharacters > 0 && textLength >= trailingRealCharacters)
            {
                displayText += text.Substring(textLength - trailingRealCharacters, trailingRealCharacters);
            }

            DebugLog(string.Format("setting bitmap text to be '{0}' because text is: '{1}' ({2}) and trailing is: {3}", displayText, text,
                textLength, trailingRealCharacters));
            SetBitmapText(displayText);
        }
    }

    private void SetBitmapText(string text)
    {
        DebugLog(string.Format("SetBitmapText: '{0}', length: {1} is visible: {2}", text, text != null ? text.Length : 0, isVisible));

        var textColor = IsKeyboardVisible() ? selectedTextColor : defaultTextColor;
        // The placeholder and its color appear only while the keyboard is hidden, so an empty
        // field being edited shows nothing; longer text keeps its first _maxVisibleCharacters
        // characters.
        if (string.IsNullOrEmpty(text) && !IsKeyboardVisible())
        {
            DebugLog("Using empty text: " + _emptyText);
            text = _emptyText;
            textColor = emptyTextColor;
        }
        else if (text.Length > _maxVisibleCharacters)
        {
            text = text.Substring(0, _maxVisibleCharacters);
        }

        _bitmapText.color = textColor;
        _bitmapText.text = text;
        DebugLog(string.Format("SetBitmapText finished: '{0}', length: ({1})", text, text != null ? text.Length : 0));
    }

    public void Update()
    {
        if (IsKeyboardVisible())
        {
            // Remembers that the keyboard was shown, so that when it disappears without reporting
            // done, FinishedTyping still runs exactly once and clears the flag.
            _wasVisible = true;
            UpdateTouchKeyboard();
        }
        else
        {
            if (_wasVisible)
            {
                FinishedTyping(text);
            }
        }
    }

    private void DebugLog(string debug)
    {
        if (isDebug)
        {
            Debug.Log(debug + " (" + _bitmapText.text + ")", this);
        }
    }

    private void UpdateTouchKeyboard()
    {
        if (IsKeyboardVisible())
        {
            // The keyboard's text is copied every frame it is visible, and the cursor moves to the
            // end each time.
            UpdateText(_keyboard.text);

            if (_keyboard.done)
            {
                // FinishedTyping clears hotControl and _wasVisible, so the next Update neither
                // polls nor finishes again.
                FinishedTyping(text);
            }
        }
    }

    private void FocusNextField()
    {
        FocusField(_nextField);
    }

    private void FocusPreviousField()
    {
        FocusField(_previousField);
    }

    private void FocusField(InputTextField field)
    {
        if (field != null)
        {
            // Input axes are reset and this field is finished before the other field opens the
            // keyboard.
            Input.ResetInputAxes();
            FinishedTyping(text);
            field.Open();
        }
    }

    private UnityEngine.TouchScreenKeyboardType _keyboardType;
    private TouchScreenKeyboard _keyboard;

    private bool IsKeyboardVisible()
    {
        // All four must hold: the system keyboard is shown, this field opened one, it is still
        // active, and this field owns hotControl; fields that share the system keyboard react only
        // when they own it.
        return TouchScreenKeyboard.visible && _keyboard != null && _keyboard.active && isVisible;
    }

    private void FinishedTyping(string inputText)
    {
        // Have to wait on having the touch screen keyboard visible
        // Otherwise we cannot type in more letters
        // However, we have to toggle when visible in order to hide it...
        if (_isToggleButton)
        {
            _openKeyboardButton.isToggled = false;
        }

        if (IsKeyboardVisible())
        {
            // Dropping hotControl makes isVisible false, which stops Update's polling for this
            // field.
            GUIUtility.hotControl = 0;
        }

        // Passing 0 masks every character of a password in the final display.
        SetText(inputText, 0);

        if (!string.IsNullOrEmpty(_enterKeyEvent))
        {
            DebugLog("sending event " + _enterKeyEvent + " with " + text);
            // The event name comes from the serialized _enterKeyEvent, with this field as payload.
            EventDispatcher.SendEvent(_enterKeyEvent, this);
        }

        if (onFinished != null)
        {
            onFinished(this);
        }

        isOpen = false;

        _wasVisible = false;
        DebugLog(string.Format("finished typing while visible? {0} ({1}=={2})", IsKeyboardVisible(), GetHashCode(),
            GUIUtility.hotControl));
    }

    public void Close()
    {
        // Ends editing with the current text and runs the same path as when the keyboard reports
        // done.
        FinishedTyping(text);
    }
        
    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }
}
