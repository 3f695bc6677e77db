/*
 * Lets the user long-press an item in a SpriteList, lift it out, drag it and drop it at a new
 * index. OnInput, registered with InputController, records a Down inside the list; a Hold from the
 * same touch that stays within _cancelOnDragThreshold for _holdTimeBeforeDrag undocks the item
 * under the touch and puts _dragTargetGraphics in its slot as a placeholder. Later Hold events
 * move the item and shift the placeholder to the nearest draggable index; Up, or input from
 * another touch, inserts the item where the placeholder was. onEndDrag then starts scale waves
 * spreading out from that index, and Stop clears the gesture state.
 */
using UnityEngine;
using System;
using System.Collections;
using ValneZo;

// note: for optimization
// if you are going to use this with other sprite lists, then you should pull your drag item out
// of your sprite list, don't destroy the object, just remove from it's list.
// then remove all ui listeners for dragging, and the IListDraggable scripts
// that existed on the transform and ItemDragHandler
// also you could pool out the drag target graphics

public class ListDragHandler : MonoBehaviour, IInputDepth
{
    [SerializeField] private SpriteList _spriteList;
    [SerializeField] private SpriteListSelection _listSelection;
    
    [SerializeField] private GameObject _dragTargetGraphics;
    
    /// <summary>
    /// Seconds the touch must be held, without moving too far, before the item lifts out.
    /// </summary>
    [SerializeField] private float _holdTimeBeforeDrag = 0.5f;
    /// <summary>
    /// Added to the touch's world position while dragging; its z also sets how far the lifted item
    /// sits from its docked depth.
    /// </summary>
    [SerializeField] private Vector3 _dragOffset = new Vector3(2.0f, -2.0f, -10.0f);
    /// <summary>
    /// Largest allowed movement of the touch before the undock; compared squared in IsTooMuchDrag.
    /// </summary>
    [SerializeField] private float _cancelOnDragThreshold = 0.02f;
    /// <summary>
    /// Delay between one neighbor's bounce and the next in BounceWaveFrom.
    /// </summary>
    [SerializeField] private float _waveTime = 0.15f;

    /// <summary>
    /// min is the scale factor a bounce starts from, max the first peak factor; time and tween are
    /// passed to TweenLocalScale.
    /// </summary>
    [SerializeField] private FloatTimeTween _dockScaleTween;

    [SerializeField] private LayerMask _dragLayer;
    [SerializeField] private LayerMask _dragTargetLayer;

    public float depth
    {
        get { return _depth; }
        private set { _depth = value; }
    }

    public event Action<int, Transform> onStartDrag;
    public event Action<int, Transform> onEndDrag;

    private float _depth;
    
    /// <summary>
    /// List index the placeholder occupies, or -1 when none.
    /// </summary>
    private int _currentDragTargetIndex = -1;
    /// <summary>
    /// Touch index that owns the current gesture.
    /// </summary>
    private int _inputIndex = -1;
    /// <summary>
    /// -1 means no hold is being timed, which IsLongHold checks.
    /// </summary>
    private float _timeStartedInput = -1.0f;

    private Transform _dragItem;
    /// <summary>
    /// z position the dragged item is held at, set when it undocks.
    /// </summary>
    private float _detachedOffset = -1.0f;
    private Vector3 _startDragPosition = Vector3.zero;

    public void Start()
    {
        InputController.Instance.Register(OnInput, this);
        _spriteList.onItemRemoved += SpriteListOnItemRemoved;

        if (_dragTargetGraphics == null)
        {
            // The placeholder copies layout from the list's template item; a moveSpeed of
            // float.MaxValue makes ListItem.Update step the whole remaining distance in one frame,
            // so it snaps into each slot.
            _dragTargetGraphics = transform.CreateChild(name + " Drag Target");
            ListItem listItem = _dragTargetGraphics.AddComponent<ListItem>();
            listItem.moveSpeed = float.MaxValue;
            listItem.size = _spriteList.item.size;
            listItem.offset = _spriteList.item.offset;
            listItem.verticalAlignment = _spriteList.item.verticalAlignment;
            listItem.horizontalAlignment = _spriteList.item.horizontalAlignment;
        }

        Support.SetLayerRecursively(_dragTargetGraphics.gameObject, Support.LayerMaskToLayer(_dragTargetLayer));

        // Subscribing its own handler means every drop starts the bounce waves.
        onEndDrag += DragHandlerOnEndDrag;
    }

    private void SpriteListOnItemRemoved(int index, Transform item)
    {
        // Reacts only when the list reports index -1 for the item being dragged: the placeholder
        // is taken back and the gesture cleared.
        if (index == -1 && item == _dragItem)
        {
            RemoveDragTargetGraphics();
            Stop();
        }
    }

    public void OnDestroy()
    {
        InputController.Instance.Deregister(OnInput);
    }

    private void DragHandlerOnEndDrag(int i, Transform transform)
    {
        // One wave walks toward lower indices and one toward higher, both starting at
        // _dockScaleTween.max.
        StartCoroutine(BounceWaveFrom(i, -1, _dockScaleTween.max));
        StartCoroutine(BounceWaveFrom(i, 1, _dockScaleTween.max));
    }

    /// <summary>
    /// Each step bounces the neighbor at i+direction from min times its scale to scaleFactor times
    /// its scale, decays the factor by 0.95 and recurses after _waveTime while it stays at least 1.
    /// With max 1.2 the peaks are 1.2, 1.14, 1.083 and 1.029, then 0.977 stops it, so four
    /// neighbors bounce each way; it also stops when FindItem returns null.
    /// </summary>
    private IEnumerator BounceWaveFrom(int i, int direction, float scaleFactor)
    {
        int totalCount = _spriteList.itemCount;
        int path = i + direction;
        if (path >= 0 && path <= totalCount)
        {
            var item = _spriteList.FindItem(path);
            if (item != null)
            {
                StartCoroutine(TweenUtility.TweenLocalScale(item, item.localScale*_dockScaleTween.min,
                                                    item.localScale*scaleFactor, _dockScaleTween.time, _dockScaleTween.tween));
                scaleFactor *= 0.95f;
                if (scaleFactor >= 1.0f)
                {
                    yield return new WaitForSeconds(_waveTime);
                    StartCoroutine(BounceWaveFrom(path, direction, scaleFactor));
                }
            }
        }

    }

    private bool OnInput(InputEventData data)
    {
        InputEvent evt = data.type;
        Vector2 position = data.pos;
        int i = data.index;

        if(_dragItem != null)
        {
            // Input from another touch drops the item at the placeholder's index, and the event is
            // then handled again as fresh input.
            if(_inputIndex != i)
            {
                InsertItem();
                Stop();
                return OnInput(data);
            }

            switch(evt)
            {
                case InputEvent.Hold:
                    PositionUndockedItem(position);
                    PositionDragTargetGraphics(position);
                    break;

                case InputEvent.Up:
                    InsertItem();
                    Stop();
                    break;
            }

            // While an item is dragged every event is consumed; otherwise false is returned.
            return true;
        }
        else if(IsInsideList(position))
        {
            switch(evt)
            {
                case InputEvent.Down:
                    _inputIndex = i;
                    _startDragPosition = position;
                    _timeStartedInput = Time.time;
                    _dragItem = null;
                    break;

                case InputEvent.Hold:
                    // A Hold from another touch or one that moved too far calls Stop, which sets
                    // the timer to -1 so IsLongHold fails until the next Down.
                    if (_inputIndex != i)
                    {
                        Stop();
                    }
                    if (IsTooMuchDrag(position))
                    {
                        Stop();
                    }
                    if (IsLongHold())
                    {
                        // If no item is found under the touch, later Hold events try again.
                        UndockClosestItem(position);
                    }
                    break;

                case InputEvent.Up:
                    Stop();
                    break;
            }
        }
        return false;
    }

    private void PositionDragTargetGraphics(Vector2 inputPosition)
    {
        var nearestItem = _spriteList.FindItemIndexNearPosition(inputPosition);
        var nearestItemIndex = nearestItem.Key;
        var nearestItemTransform = nearestItem.Value;
        
        // The placeholder moves only when the nearest index changed, is not the placeholder
        // itself, and belongs to an item that is draggable or has no IListItem.
        if(nearestItemIndex != -1 && nearestItemIndex != _currentDragTargetIndex && nearestItemTransform != _dragTargetGraphics)
        {
            IListItem listItem = nearestItemTransform.GetInterfaceComponent<IListItem>();
            if (listItem == null || listItem.isDraggable)
            {
                // Removed then inserted again, so the list shifts the other items around its new
                // index.
                _spriteList.RemoveListItem(_dragTargetGraphics);
                _currentDragTargetIndex = nearestItem.Key;
                _spriteList.InsertListItem(_dragTargetGraphics, _currentDragTargetIndex);

                if (_listSelection != null)
                {
                    _listSelection.currentSelectedItemIndex = _currentDragTargetIndex;
                }
            }
        } 
    }

    public void Update()
    {
    }

    private bool IsLongHold()
    {
        // The first test checks that a hold is being timed; with a Down at 3.0 s and a hold time
        // of 0.5 it turns true after 3.5 s.
        return System.Math.Abs(_timeStartedInput - -1.0f) > float.Epsilon && Time.time > _timeStartedInput + _holdTimeBeforeDrag;
    }

    private bool IsTooMuchDrag(Vector2 inputPosition)
    {
        // Squared values avoid a square root: a threshold of 0.02 allows a squared distance up to
        // 0.0004.
        return Vector2.SqrMagnitude((Vector2)_startDragPosition - inputPosition) >_cancelOnDragThreshold * _cancelOnDragThreshold;
    }

    private void InsertItem()
    {
        // The item is reinserted at the index the placeholder occupied.
        var index = RemoveDragTargetGraphics();
        _currentDragTargetIndex = -1;

        Vector3 temp = _dragItem.position;
        // Putting the item back at the scrolling container's z removes the lift added while
        // dragging.
        temp.z = _spriteList.scrollingContainer.container.position.z;
        _dragItem.position = temp;

        _spriteList.InsertListItem(_dragItem, index);

        if (_listSelection != null)
        {
            _listSelection.currentSelectedItemIndex = index;
        }
        
        IListDragItem listDragItem = _dragItem.GetInterfaceComponent<IListDragItem>();
        if (listDragItem != null)
        {
            StartCoroutine(listDragItem.Dock());
        }

        if (onEndDrag != null)
        {
            onEndDrag(index, _dragItem);
        }
    }

    private int RemoveDragTargetGraphics()
    {
        // Returns the placeholder's former index, then parents it back under this handler with the
        // target layer so it can be reused.
        int index = _spriteList.RemoveListItem(_dragTargetGraphics);
        _dragTargetGraphics.transform.parent = transform;
        Support.SetLayerRecursively(_dragTargetGraphics.gameObject, Support.LayerMaskToLayer(_dragTargetLayer));
        return index;
    }

    private void Stop()
    {
        // _inputIndex is left as is, so the next gesture is identified by the next Down.
        _timeStartedInput = -1.0f;
        _dragItem = null;
        _detachedOffset = -1.0f;
        _currentDragTargetIndex = -1;
    }

    private void PositionUndockedItem(Vector2 inputPosition)
    {
        Vector3 worldPos = SpriteCamera.ScreenToWorldPoint(inputPosition) + _dragOffset;
        // The item's z stays at _detachedOffset however the touch moves.
        worldPos.z = _detachedOffset;

        ListItem listItem = _dragItem.GetInterfaceComponent<ListItem>();
        if(listItem != null)
        {
            // desiredPosition is set as well, in this handler's local space because the dragged
            // item is parented here, so ListItem.Update does not pull it back.
            listItem.desiredPosition = transform.WorldToLocalPosition(worldPos);
        }
        _dragItem.position = worldPos;
    }

    private bool IsInsideList(Vector2 inputPosition)
    {
        // Tests the touch against the list's rectangle given by its size and actual offset.
        return _spriteList.transform.IsScreenPointInsideSquare(_spriteList.size, _spriteList.actualOffset, inputPosition);
    }

    private void UndockClosestItem(Vector2 inputPosition)
    {
        var closestItem = _spriteList.FindItemAtPosition(inputPosition);
        if (closestItem != null)
        {
            var closestListItem = closestItem.GetInterfaceComponent<IListItem>();
            if (closestListItem == null || closestListItem.isDraggable)
            {
                // The dragged item and the placeholder swap places at the same index, so the other
                // items do not shift yet.
                _currentDragTargetIndex = _spriteList.RemoveListItem(closestItem);
                _spriteList.InsertListItem(_dragTargetGraphics, _currentDragTargetIndex);
                // The list is told to cancel its own input handling once the drag takes over.
                _spriteList.CancelInput();

                _dragItem = closestItem;

                // might be a bit strange since the mouse pos when undocked is a bit different
                // the closestItem
                Support.SetLayerRecursively(_dragItem.gameObject, Support.LayerMaskToLayer(_dragLayer));
                _dragItem.parent = transform;

                // The lift is relative to the docked depth: an item at z 0 with an offset z of -10
                // is held at -10.
                _detachedOffset = _dragItem.position.z + _dragOffset.z;
                PositionUndockedItem(inputPosition);

                IListDragItem listDragItem = _dragItem.GetInterfaceComponent<IListDragItem>();
                if (listDragItem != null)
                {
                    StartCoroutine(listDragItem.Undock());
                }

                if (onStartDrag != null)
                {
                    onStartDrag(_currentDragTargetIndex, _dragItem);
                }
            }
        }
    }

    public void CacheDepth()
    {
        // This handler always reports an input depth of 0.
        _depth = 0.0f;
    }
}
