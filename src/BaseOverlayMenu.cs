/*
 * Builds a tree of menus from slash-separated paths and drives it as a stack-based overlay
 * navigated by arrow keys, Return, or the public Navigate calls. Add, AddToggle and AddEditable
 * walk each path under the root, creating submenus on the way, and attach an action to the final
 * item. Show enables the component and makes the root the only stack entry. Each Update feeds
 * typed text to the active editable item, gathers navigation flags for the frame, acts only on
 * flags that were not set the frame before, then clears them. Activating a Menu pushes it, a
 * CloseMenuItem pops back, and a plain item hides the overlay before running its action.
 */
using ValneZo.OverlayMenu;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class BaseOverlayMenu<T> : SingletonSpawnBehaviour<T> where T : Component
{
    /// <summary>
    /// Replaced by a fresh "root" menu on every OnClear, so items added before a Clear are dropped;
    /// Show always restarts from this menu.
    /// </summary>
    Menu _rootMenu;

    /// <summary>
    /// The top entry is the menu being shown and navigated. Popping the last entry hides the
    /// overlay, and Update only logs a warning while the stack is empty.
    /// </summary>
    protected Stack<Menu> MenuStack = new Stack<Menu>();

    /// <summary>
    /// One-shot callback given to Show. It is cleared before it is invoked, so it fires at most
    /// once per Show, and a callback that calls Show again keeps the new callback it passed.
    /// </summary>
    System.Action _onMenuItemPressed;

    /// <summary>
    /// Set only when an EditableMenuItem is activated; moving the selection or activating any other
    /// item clears it.
    /// </summary>
    AnimatableMenuItem _keyboardReceiver;
    public AnimatableMenuItem keyboardReceiver
    {
        get
        {
            return _keyboardReceiver;
        }
    }
    /// <summary>
    /// A frame's input string is forwarded only if every character is an ASCII letter or digit, so
    /// a frame whose input includes a space or punctuation is dropped whole.
    /// </summary>
    Regex _rgAlphaNum;

    const byte NavigationDown = 0x01;
    const byte NavigationUp = 0x02;
    const byte NavigationAction = 0x04;
    /// <summary>
    /// Bits from NavigationDown, NavigationUp and NavigationAction, collected from keys and
    /// Navigate calls made since the last Update.
    /// </summary>
    byte _navigationFlags;
    /// <summary>
    /// Last frame's flags, used for edge detection: an action fires only when its bit goes from
    /// clear to set. For flags Down, Down, 0, Down over four frames, the selection moves in frames
    /// 1 and 4 only.
    /// </summary>
    byte _prevNavigationFlags;

    /// <summary>
    /// Reset to 0 by Show and raised by deltaTime each Update up to 0.95, so it reaches its cap
    /// after about 0.95 seconds.
    /// </summary>
    protected float BackgroundAlpha;

    /// <summary>
    /// When a derived class sets this above zero, Update counts it down and activates the current
    /// item once as it crosses zero. For example, 0.5 fires after about half a second. It then
    /// stays at or below zero, so it does not repeat.
    /// </summary>
    protected float PerformActiveMenuItemActionTimer;

    public void Awake()
    {
        _rgAlphaNum = new Regex(@"^[a-zA-Z0-9]*$");
        // Runs Clear at startup so the overlay begins disabled with an empty root.
        Clear();
    }

    public void Clear()
    {
        // Disabling stops Update, so nothing is navigated until Show re-enables the component.
        if (enabled) enabled = false;

        OnClear();
    }

    /// <summary>
    /// Overrides should call this base version, or the stack, root, timer and callbacks are left as
    /// they were.
    /// </summary>
    protected virtual void OnClear()
    {
        MenuStack.Clear();
        _rootMenu = new Menu("root");
        PerformActiveMenuItemActionTimer = 0f;
        _onMenuItemPressed = null;
        _keyboardReceiver = null;
    }

    public void Show(System.Action __onMenuItemPressed = null)
    {
        ToggleMenu(true);

        BackgroundAlpha = 0f;

        MenuStack.Clear();
        MenuStack.Push(_rootMenu);
        // OnResetMenu runs first as a hook, and the root's Reset below then runs whatever an
        // override does. With the default override, Reset runs twice.
        OnResetMenu(_rootMenu);

        _rootMenu.Reset();

        _onMenuItemPressed = __onMenuItemPressed;

        _keyboardReceiver = null;
    }

    public void AddToggle(string __path, System.Action<bool> __menuAction, bool isToggled, bool __replaceExisting = true)
    {
        // RemoveEmptyEntries makes "/Debug//God/" equal to "Debug/God". A path made only of
        // slashes logs an error and adds nothing.
        string[] tokens = __path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        if (tokens.Length == 0)
        {
            Debug.LogError("Invalid path to menu item: " + __path);
            return;
        }

        Menu currentMenu = _rootMenu;

        // Every segment but the last is a submenu, found or created. Example: "Debug/God" ensures
        // a submenu "Debug" under the root and a toggle "God" inside it.
        for (int i = 0; i < tokens.Length - 1; ++i)
        {
            currentMenu = FindOrAddSubMenu(currentMenu, tokens[i]);
        }

        string last = tokens[tokens.Length - 1];
        var menuItem = currentMenu.FindOrAddItem<ToggleMenuItem>(last);

        if (__replaceExisting)
        {
            menuItem.action = __menuAction;
        }
        else
        {
            // Without replacement, the new action is chained onto the existing multicast delegate,
            // so both run on the next press.
            menuItem.action += __menuAction;
        }

        // The toggled state is always overwritten, even when the action is only appended.
        menuItem.IsToggled = isToggled;
        OnToggleItemAdded(menuItem, isToggled);
    }

    public void Add(string __path, System.Action __menuAction, bool __replaceExisting = true)
    {
        string[] tokens = __path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        if (tokens.Length == 0)
        {
            Debug.LogError("Invalid path to menu item: " + __path);
            return;
        }

        Menu currentMenu = _rootMenu;

        for (int i = 0; i < tokens.Length - 1; ++i)
        {
            currentMenu = FindOrAddSubMenu(currentMenu, tokens[i]);
        }

        string last = tokens[tokens.Length - 1];
        // Same path walk as AddToggle. Re-adding the same path reuses the item found there rather
        // than creating a second one.
        var menuItem = currentMenu.FindOrAddItem<ValneZo.OverlayMenu.MenuItem>(last);

        if (__replaceExisting)
        {
            menuItem.action = __menuAction;
        }
        else
        {
            menuItem.action += __menuAction;
        }

        OnItemAdded(menuItem);
    }

    public ValneZo.OverlayMenu.EditableMenuItem AddEditable(string __path, System.Action<string> __menuAction, string __initialText, bool __replaceExisting = true)
    {
        string[] tokens = __path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        if (tokens.Length == 0)
        {
            Debug.LogError("Invalid path to menu item: " + __path);
            return null;
        }

        Menu currentMenu = _rootMenu;

        for (int i = 0; i < tokens.Length - 1; ++i)
        {
            currentMenu = FindOrAddSubMenu(currentMenu, tokens[i]);
        }

        string last = tokens[tokens.Length - 1];
        var editableItem = currentMenu.FindOrAddItem<ValneZo.OverlayMenu.EditableMenuItem>(last);

        if (__replaceExisting)
        {
            // The text is set only when replacing, so appending an action keeps whatever the user
            // has already typed.
            editableItem.text = __initialText;
            editableItem.action = __menuAction;
        }
        else
        {
            editableItem.action += __menuAction;
        }

        OnItemAdded(editableItem);

        return editableItem;
    }

    /// <summary>
    /// Called once for each intermediate path segment, so overrides can decorate submenus as they
    /// are created or found.
    /// </summary>
    protected virtual Menu FindOrAddSubMenu(Menu __currentMenu, string path)
    {
        return __currentMenu.FindOrAddSubMenu(path);
    }

    protected virtual void OnToggleItemAdded(AnimatableMenuItem menuItem, bool currentValue)
    {
        // Override this to do setup on certain menu items after they've been added to the menu
    }

    protected virtual void OnItemAdded(AnimatableMenuItem menuItem)
    {
        // Override this to do setup on certain menu items after they've been added to the menu
    }

    // Navigation

    public void NavigateVertical(float __val, float __threshold)
    {
        // Input whose magnitude is below the threshold is ignored; exactly the threshold passes.
        // With threshold 0.5, -0.7 sets Down and 0.3 does nothing.
        if (Mathf.Abs(__val) < __threshold)
        {
            return;
        }

        if (__val > 0f)
        {
            _navigationFlags |= NavigationUp;
        }
        else if (__val < 0f)
        {
            _navigationFlags |= NavigationDown;
        }
    }

    public void NavigateAction()
    {
        // Takes effect in the next Update, where it is edge-detected like the Return key.
        _navigationFlags |= NavigationAction;
    }

    public void Update()
    {
        // The fade advances even when the stack is empty.
        BackgroundAlpha = Mathf.Min(BackgroundAlpha + SystemTime.deltaTime, 0.95f);

        if (MenuStack.Count > 0)
        {
            var menu = MenuStack.Peek();
            // Returning here skips the flag reset below, so pending flags carry into the next
            // frame.
            if (menu == null) return;

            // Get input for keyboard receiver
            HandleInput();

            // Input runs before the key checks, so Return on an editable item both reaches the
            // item and sets the action flag for the same frame.
            menu.UpdateItems();

            OnUpdateItems();

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                _navigationFlags |= NavigationDown;
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                _navigationFlags |= NavigationUp;
            }

            if (Input.GetKeyDown(KeyCode.Return))
            {
                _navigationFlags |= NavigationAction;
            }

            MoveSelection(menu);

            PerformAction(menu);

            // Saved before clearing, so MoveSelection and PerformAction can compare with this
            // frame next time.
            _prevNavigationFlags = _navigationFlags;
            _navigationFlags = 0;
        }
        else
        {
            Debug.LogWarning(this + " trying to show an empty menu", this);
        }
    }

    void HandleInput()
    {
        // Only one input kind is forwarded per frame: Backspace wins over Return, and Return wins
        // over typed text.
        if (_keyboardReceiver != null)
        {
            string input = Input.inputString;

            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                _keyboardReceiver.OnKeyInput(KeyCode.Backspace);
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                _keyboardReceiver.OnKeyInput(KeyCode.Return);
            }
            else if (!string.IsNullOrEmpty(input) && _rgAlphaNum.IsMatch(input))
            {
                _keyboardReceiver.OnTextInput(input);
            }
        }
    }

    protected virtual void OnUpdateItems()
    {
        // For if you need the label/value items to update
    }

    private void MoveSelection(Menu __menu)
    {
        // Down and Up are tested independently, so if both rise in one frame the selection moves
        // down and then up.
        if ((_navigationFlags & NavigationDown) != 0 && (_prevNavigationFlags & NavigationDown) == 0)
        {
            _keyboardReceiver = null;
            __menu.MoveDown();
        }
        if ((_navigationFlags & NavigationUp) != 0 && (_prevNavigationFlags & NavigationUp) == 0)
        {
            _keyboardReceiver = null;
            __menu.MoveUp();
        }
    }

    private void PerformAction(Menu __menu)
    {
        bool performFlag = (_navigationFlags & NavigationAction) != 0 && (_prevNavigationFlags & NavigationAction) == 0;

        // The countdown runs even on frames where performFlag is already set from input.
        if (PerformActiveMenuItemActionTimer > 0f)
        {
            PerformActiveMenuItemActionTimer -= SystemTime.deltaTime;

            if (PerformActiveMenuItemActionTimer <= 0.0f)
            {
                performFlag = true;
            }
        }

        if (performFlag)
        {
            PerformActiveMenuItemAction(__menu);
        }
    }

    private void PerformActiveMenuItemAction(Menu __menu)
    {
        // The item is matched by its runtime type in a fixed order, and the first branch that
        // matches decides the result.
        var menuItem = __menu.GetActiveItem();

        if (menuItem is ValneZo.OverlayMenu.MenuItem)
        {
            _keyboardReceiver = null;

            ValneZo.OverlayMenu.MenuItem item = menuItem as ValneZo.OverlayMenu.MenuItem;

            // The overlay is hidden before the action runs, so an action can call Show to reopen
            // it.
            ToggleMenu(false);
            if (item.action != null)
            {
                item.action();
            }

            if (_onMenuItemPressed != null)
            {
                // Copied and cleared before the call, for the same reason noted on the field.
                var callback = _onMenuItemPressed;
                _onMenuItemPressed = null;
                callback();
            }
        }
        // Toggle option
        else if (menuItem is ToggleMenuItem)
        {
            _keyboardReceiver = null;

            ToggleMenuItem toggleMenuItem = menuItem as ToggleMenuItem;

            if (toggleMenuItem.action != null)
            {
                // The action receives the value after the flip. The flag flips only when an
                // action is set.
                toggleMenuItem.IsToggled = !toggleMenuItem.IsToggled;
                toggleMenuItem.action(toggleMenuItem.IsToggled);
                __menu.UpdateActiveItem();
            }

            if (_onMenuItemPressed != null)
            {
                var callback = _onMenuItemPressed;
                _onMenuItemPressed = null;
                callback();
            }
        }
        // Editables
        else if (menuItem is EditableMenuItem)
        {
            // Activation only routes keystrokes to this item; its action fires later from
            // OnTextInput or OnKeyInput.
            _keyboardReceiver = menuItem;
        }
        else if (menuItem is CloseMenuItem)
        {
            _keyboardReceiver = null;


            if (MenuStack.Count > 0)
            {
                // The menu being left gets OnCloseMenu before it is popped. Emptying the stack
                // hides the overlay; otherwise the parent is reset as it becomes the top.
                OnCloseMenu(MenuStack.Peek());
            }

            MenuStack.Pop();

            if (MenuStack.Count==0)
            {
                ToggleMenu(false);
            }
            else
            {
                OnResetMenu(MenuStack.Peek());
            }
        }
        else if (menuItem is Menu)
        {
            _keyboardReceiver = null;

            Menu newMenu = menuItem as Menu;

            // The parent is closed before the child is pushed, and CloseMenuItem later reopens it
            // through OnResetMenu.
            OnCloseMenu(__menu);
            MenuStack.Push(newMenu);
            OnResetMenu(newMenu);
        }
    }

    protected virtual void OnCloseMenu(Menu menu)
    {
        
    }

    /// <summary>
    /// Called whenever a menu becomes the top of the stack. Overrides that skip the base leave the
    /// menu without a Reset here.
    /// </summary>
    protected virtual void OnResetMenu(Menu menu)
    {
        menu.Reset();
    }

    protected virtual void ToggleMenu(bool isShowing)
    {
        // Showing and hiding the overlay is just enabling the component, which controls whether
        // Update runs.
        enabled =  isShowing;
    }
}
