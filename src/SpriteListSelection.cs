/*
 * Keeps track of the selected item of a SpriteList, or of a MultiList's current list, by index. It
 * moves the selection on Tab, Shift+Tab and the arrow keys, when items are added or removed, when
 * scrolling or input stops, and when the component is enabled. Each change passes through
 * SetSelection, which wraps or bounds the index and raises onSelectedChanged only when the index
 * really changes. Handlers added in Awake react to that event by pressing down the selected item's
 * InputButton, and after a change the list can be scrolled to the new item. Awake subscribes to
 * item events and Start to the scrolling container.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ValneZo;

public class SpriteListSelection : MonoBehaviour {
    [SerializeField] private SpriteList _list;
    [SerializeField] private MultiList _multiList;

    [SerializeField] private bool _isWrap = true;
    [SerializeField] private bool _isPressSelectedButtonDown = true;
    [SerializeField] private bool _autoSelectFirstItem = true;
    [SerializeField] private bool _isScrollToSelected = true;
    [SerializeField] private bool _autoSelectAddedItem = false;
    [SerializeField] private bool _autoSelectOnStop = false;
    [SerializeField] private bool _autoSelectPreviousAfterRemoved = false;


    [SerializeField]
    private bool _isOnlySelectedButtonPressedDown = true;

    [SerializeField]
    private bool _autoSelectClosestWhenEnabled = true;

    /// <summary>
    /// -1 means nothing is selected, and OnItemAdded and OnItemRemoved treat it that way.
    /// </summary>
    private int _currentSelectedItemIndex = -1;
    private Transform _currentSelectedTransform;

    public int currentSelectedItemIndex {
        get {
            return _currentSelectedItemIndex;
        }
        set {
            _currentSelectedItemIndex = value;
        }
    }
    public Transform currentSelectedTransform
    {
        get
        {
            return _currentSelectedTransform;
        }
        set
        {
            _currentSelectedTransform = value;
        }
    }
    /// <summary>
    /// Lookups by index go to the MultiList's current items when one is set, and otherwise to
    /// _list.items.
    /// </summary>
    public List<Transform> listItems {
        get {
            if (_multiList != null) {
                return _multiList.currentListItems;
            }
            return _list.items;
        }
    }
    public event Action<int, Transform> onSelectedChanged;

    public void Awake() {
        if (_isPressSelectedButtonDown) {
            // Because of this subscription order, PressSelectedItemDown runs before
            // SelectOnlyCurrentSelected, so it still sees the newly selected button as not down
            // and launches its handler.
            onSelectedChanged += PressSelectedItemDown;
        }

        if (_isOnlySelectedButtonPressedDown)
        {
            onSelectedChanged += SelectOnlyCurrentSelected;
        }

        _list.onItemAdded += OnItemAdded;
        _list.onItemRemoved += OnItemRemoved;
    }

    void OnItemRemoved(int index, Transform item)
    {
        if (index == currentSelectedItemIndex)
        {
            // Removing the selected item at index 3 selects index 2. Removing index 0 asks for -1,
            // which SetSelection wraps to the last item when _isWrap is set.
            if (_autoSelectPreviousAfterRemoved && index != -1) {
                Debug.Log("selecting " + (index - 1));
                SelectIndex(index = index - 1);
            } else {
                currentSelectedItemIndex = -1;
            }
        }
    }

    void SelectOnlyCurrentSelected(int selectedIndex, Transform selected)
    {
        for (int i = 0; i < _list.itemCount; i++) {
            var trans = _list.items[i];
            var itemButton = trans.GetComponentInChildren <InputButton>();

            if (itemButton != null)
            {
                var isSelected = i == selectedIndex;
                // Every button's down flag is rewritten, so only the selected item stays pressed.
                itemButton.down = isSelected;
            }
        }
    }

    public void Start()
    {
        _list.scrollingContainer.onScrollingStopped += OnScrollStopped;
        _list.scrollingContainer.onInputStopped += OnInputStopped;
    }

    public void OnDestroy() {
        onSelectedChanged -= PressSelectedItemDown;
        onSelectedChanged -= SelectOnlyCurrentSelected;
        if (_list != null) {
            _list.onItemAdded -= OnItemAdded;
            _list.onItemRemoved -= OnItemRemoved;
            if (_list.scrollingContainer != null) {
                _list.scrollingContainer.onScrollingStopped -= OnScrollStopped;
                _list.scrollingContainer.onInputStopped -= OnInputStopped;
            }
        }
    }

    public void OnEnable() {
        if (_autoSelectClosestWhenEnabled) {
            var closestIndex = GetClosestToSelectionPosition();
            if (closestIndex >= 0) {
                SelectIndex(closestIndex);
            }
        }
    }

    void OnInputStopped(Vector2 delta)
    {
        // Input that ends with a delta under 0.1 in length selects the closest item, whatever
        // _autoSelectOnStop says.
        if (delta.sqrMagnitude < 0.01f)
        {
            SelectClosest();
        }
    }

    void OnScrollStopped(Vector2 delta)
    {
        // A squared length of 0.31 is a speed of about 0.56.
        if (_autoSelectOnStop && delta.sqrMagnitude > 0.31f) {
            SelectClosest();
        }
    }

    void SelectClosest()
    {
        int closestIndex = GetClosestToSelectionPosition();
        SetSelection(closestIndex);
    }

    void OnItemAdded(Transform addedItem)
    {
        // Either every added item is selected, or only the first one while nothing is selected
        // yet.
        if (_autoSelectAddedItem || (_autoSelectFirstItem && currentSelectedItemIndex == -1)) {
            Select(addedItem);
        }
    }

    private void PressSelectedItemDown(int selectedIndex, Transform selected)
    {
        for (int i = 0; i < this._list.itemCount; i++) {
            var trans = this._list.items[i];
            var itemButton = trans.GetComponentInChildren<InputButton>();

            if (itemButton != null) {
                var isSelected = i == selectedIndex;
                var wasDown = itemButton.down;
                // Only a button that was not already down is launched, and the loop stops at the
                // first launch.
                if (!wasDown && isSelected) {
                    itemButton.LaunchHandler();
                    itemButton.down = true;
                    return;
                }
            }
        }
    }

    public Transform SelectNext() {
        IncreaseSelection();
        ScrollToSelected(currentSelectedItemIndex);
        return GetItem(currentSelectedItemIndex);
    }

    public Transform SelectPrevious() {
        DecreaseSelection();
        ScrollToSelected(currentSelectedItemIndex);
        return GetItem(currentSelectedItemIndex);
    }

    public Transform SelectIndex(int index) {
        // Asking for the current index changes nothing but still returns that item.
        if (currentSelectedItemIndex != index) {
            SetSelection(index);
            ScrollToSelected(currentSelectedItemIndex);
        }
        return GetItem(currentSelectedItemIndex);
    }

    public int Select(Transform selected) {
        var containsItem = Contains(selected);
        if (containsItem) {
            var index = FindIndex(selected);
            // -1 is returned both when the item is already selected and when the list does not
            // contain it.
            if (_currentSelectedItemIndex == index)
            {
                return -1;
            }
            SetSelection(index);
            ScrollToSelected(currentSelectedItemIndex);
            return index;
        }
        return -1;
    }

    public bool Contains(Transform selected)
    {
        return _list.Contains(selected);
    }

    int FindIndex(Transform selected) {
        return listItems.FindIndex(trans => trans == selected);
    }

    void ScrollToSelected(int selected) {
        if (_isScrollToSelected) {
            _list.ScrollToItem(selected, listItems, 0.25f);
        }
    }

    public Transform GetItem(int index) {
        return listItems.TryGetValue(index);
    }

    void SetSelection(int index) {
        var oldIndex = currentSelectedItemIndex;
        var totalItems = _list.itemCount;
        // With an empty list, the selection is left as it is and no event is raised.
        if (totalItems == 0) {
            return;
        }
        // Wrapping adds or subtracts the count and tries again. With 5 items, -1 becomes 4 and 5
        // becomes 0, and -6 takes two steps to reach 4.
        if (_isWrap) {
            if (index < 0 || index >= totalItems) {
                if (index < 0) {
                    SetSelection(index + totalItems);
                    return;
                } else if (index >= _list.itemCount) {
                    SetSelection(index - totalItems);
                    return;
                }
            }
        }
        // Without wrapping, an out-of-range index reaches ClampOrEqual with bounds 0 and itemCount
        // - 1.
        currentSelectedItemIndex = index.ClampOrEqual(0, _list.itemCount - 1);
        var newTransform = GetItem(currentSelectedItemIndex);
        // No event is raised when the index is unchanged or no item exists there. When there are
        // no subscribers, a warning is logged instead.
        if (oldIndex != currentSelectedItemIndex && newTransform != null) {
            if (onSelectedChanged != null) {
                onSelectedChanged(currentSelectedItemIndex, newTransform);
            } else {
                Debug.LogWarning("no selection changed was received", this);
            }
        }
    }

    void IncreaseSelection() {
        var next = currentSelectedItemIndex + 1;
        SetSelection(next);
    }

    void DecreaseSelection() {
        var next = currentSelectedItemIndex - 1;
        SetSelection(next);
    }

    public void Update() {
        // Tab and the arrow keys are checked separately, so pressing both in one frame moves the
        // selection twice.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            if (Input.GetKey(KeyCode.LeftShift)) {
                SelectPrevious();
            } else {
                SelectNext();
            }
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            SelectPrevious();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            SelectNext();
        }
    }

    int GetClosestToSelectionPosition() {
        // Distance is measured from the list's spawn position, converted to world space.
        var selectionPosition = _list.transform.TransformPoint(_list.GetSpawnPosition());

        var targetIndex = -1;
        var closestSqrDistance = float.MaxValue;
        for (int i = 0; i < _list.itemCount; i++) {
            var item = _list.items[i];
            var sqrDistance = Vector3.SqrMagnitude(item.position - selectionPosition);
            // The strict comparison keeps the lower index on ties. With no items, -1 is returned.
            if (sqrDistance < closestSqrDistance) {
                closestSqrDistance = sqrDistance;
                targetIndex = i;
            }
        }

        return targetIndex;
    }

}
