/*
 * Keeps an ordered list of child transforms under a generated container, lays them out one after
 * another along a horizontal or vertical axis, and feeds scroll limits to a ScrollingContainer
 * added beside it. Awake creates that container and, if enabled, a ClipRegion; InsertListItem
 * refuses items until the container exists. Each insertion or removal reparents the item, updates
 * items, raises onItemAdded or onItemRemoved, and then reruns UpdateListItemPositions and
 * UpdateContainerPosition. Those two recompute entry positions and the container's min and max
 * positions from sizes reported through the template item's GetSizable. Only entries whose layer
 * is in the valid-layer list take part in layout, counting and position lookup, while GetItemIndex
 * and ScrollToItem work with raw indices. Setup, run on enable and on game-view changes,
 * restretches the list and copies its size and settings into the clip region and the scrolling
 * container.
 */
using System;
using System.Collections.Generic;
using ValneZo;
using UnityEngine;

public class SpriteList : StretchableBehaviour, IColorable, IGameViewChanged
{
    /// <summary>
    /// Raised from InsertListItem after the item is reparented and stored, but before it is laid
    /// out and before the scroll limits are recomputed.
    /// </summary>
    public event Action<Transform> onItemAdded;
    /// <summary>
    /// Raised by RemoveListItem after layout is redone, with the index the item had in items before
    /// removal, or -1 if it was not there.
    /// </summary>
    public event Action<int, Transform> onItemRemoved;

    /// <summary>
    /// Reads and writes the same colour that UpdateClipRegion copies into the clip region; setting
    /// it does not change the region until Setup runs again.
    /// </summary>
    public Color color
    {
        get => _backgroundColor;
        set => _backgroundColor = value;
    }
    
    /// <summary>
    /// Template item whose layer, size, offset, dynamic-size flag and GetSizable lookup drive
    /// layout, scroll limits and snapping for every entry.
    /// </summary>
    public SpriteListItem item
    {
        get => _item;
        set => _item = value;
    }

    [SerializeField] private Material _baseMaterial;
    [SerializeField] private Color _backgroundColor;
    [SerializeField] private bool _isUseDepthBuffer;
    [SerializeField] private Shader _shader;
    [SerializeField] private ScrollingContainer.ScrollDirection _direction;
    [SerializeField] private float _falloffFactor;
    [SerializeField] private bool _stopIfOutsideClickArea;
    [SerializeField] private SpriteListItem _item;
    [SerializeField] private bool _isSnap;
    [SerializeField] private bool _keepPosition;
    [SerializeField] private Vector2 _spawnOffset;
    [SerializeField] private HorizontalAlignment _spawnHorizontalAlignment;
    [SerializeField] private VerticalAlignment _spawnVerticalAlignment;
    [SerializeField] private HorizontalDirection _spawnHorizontalDirection;
    [SerializeField] private VerticalDirection _spawnVerticalDirection;
    [SerializeField] private bool _isEatInput = true;

    /// <summary>
    /// Raw ordered store of entries; it may hold entries whose layer is not valid, and writing to
    /// it directly skips reparenting, events and layout.
    /// </summary>
    [HideInInspector] public List<Transform> items = new List<Transform>();

    /// <summary>
    /// Cached delegate for IsItemValid, created once by isItemValidPredicate and reused by
    /// itemCount instead of converting the method group on every call.
    /// </summary>
    private Predicate<Transform> _isItemValidPredicate;

    [SerializeField] private bool _useClipRegion = true;

    private GameObject _list;
    private Transform _container;
    private ClipRegion _clipRegion;
    /// <summary>
    /// Layers accepted by IsItemValid; Awake adds itemLayer, and AddValidlayer may add more,
    /// duplicates included.
    /// </summary>
    private LinkedList<int> _validLayers = new LinkedList<int>();

    public Predicate<Transform> isItemValidPredicate
    {
        get
        {
            if (_isItemValidPredicate != null)
            {
                return _isItemValidPredicate;
            }

            _isItemValidPredicate = IsItemValid;
            return _isItemValidPredicate;
        }
    }

    /// <summary>
    /// Passes the cached IsItemValid predicate, so the count is taken over valid entries and can be
    /// smaller than items.Count.
    /// </summary>
    public int itemCount => items.FindAllCount(isItemValidPredicate);

    /// <summary>
    /// Unity's overloaded null check also rejects destroyed transforms; the layer test then admits
    /// only layers registered in _validLayers.
    /// </summary>
    public bool IsItemValid(Transform listItem)
    {
        return listItem != null && listItem.gameObject != null && _validLayers.Contains(listItem.gameObject.layer);
    }

    public int itemLayer { get; private set; }
    public ScrollingContainer scrollingContainer { get; private set; }

    /// <summary>
    /// Appends without a duplicate check; entries on the added layer take part in layout from the
    /// next UpdateListItemPositions call.
    /// </summary>
    public void AddValidlayer(int validLayer)
    {
        _validLayers.AddLast(validLayer);
    }

    /// <summary>
    /// Order matters: itemLayer must be set before AddClipRegion, which builds the region's layer
    /// mask from it, and AddScrollingContainer creates _container, without which InsertListItem
    /// refuses every item.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _list = gameObject;
        itemLayer = Support.LayerMaskToLayer(item.layer);
        AddValidlayer(itemLayer);
        
        if (_useClipRegion)
        {
            _clipRegion = AddClipRegion();
        }

        scrollingContainer = AddScrollingContainer("List Container");
    }

    /// <summary>
    /// Same as CreateInsertListItem with index -1, so the new item is appended at the end.
    /// </summary>
    public GameObject CreateListItem(GameObject itemPrefab, Action<GameObject> onCreated = null, int layerToUse = -1)
    {
        return CreateInsertListItem(itemPrefab, onCreated, layerToUse);
    }

    /// <summary>
    /// A layerToUse of -1 means itemLayer and an index of -1 appends. The prefab is instantiated
    /// under _container with its own local scale, onCreated runs before the item is inserted (so
    /// before onItemAdded and layout), and InsertListItem then places it instantly. Returns null
    /// without calling onCreated when instantiation yields nothing.
    /// </summary>
    public GameObject CreateInsertListItem(GameObject itemPrefab, Action<GameObject> onCreated = null,
        int layerToUse = -1, int index = -1)
    {
        if (layerToUse == -1)
        {
            layerToUse = itemLayer;
        }

        var go = _container.InstantiateChild(itemPrefab, Vector3.zero, Quaternion.identity,
            itemPrefab.transform.localScale, layerToUse);

        if (go != null)
        {
            if (onCreated != null)
            {
                onCreated(go);
            }

            // InsertListItem runs UpdateListItemPositions(true), so desiredPosition is already
            // filled in when it is read below.
            InsertListItem(go, index, layerToUse);

            var iListItem = go.GetInterfaceComponent<IListItem>();

            if (iListItem != null)
            {
                // The interface layer is set to itemLayer even when a different layerToUse was
                // given; the transform is then placed at the desiredPosition the layout just
                // computed.
                iListItem.layer = itemLayer;
                go.transform.localPosition = iListItem.desiredPosition;
            }

            return go;
        }

        return null;
    }

    /// <summary>
    /// Starts a coroutine on this behaviour that waits for the item's IListItem.OnShow coroutine;
    /// items without IListItem finish at once.
    /// </summary>
    public void ShowAndUpdateListItem(Transform __item)
    {
        StartCoroutine(ShowAll(__item));
    }

    private System.Collections.IEnumerator ShowAll(Transform __item)
    {
        yield return StartCoroutine(ShowAndUpdate(__item));
    }

    protected System.Collections.IEnumerator ShowAndUpdate(Transform __itemTransform)
    {
        var __item = __itemTransform.GetInterfaceComponent<IListItem>();

        if (__item != null)
        {
            yield return StartCoroutine(__item.OnShow());
        }
    }

    public void AddListItem(GameObject item, int layerToUse = -1)
    {
        AddListItem(item.transform, layerToUse);
    }

    public void AddListItem(Transform item, int layerToUse = -1)
    {
        InsertListItem(item, -1, layerToUse);
    }

    public void InsertListItem(GameObject item, int index = -1, int layerToUse = -1)
    {
        InsertListItem(item.transform, index, layerToUse);
    }

    /// <summary>
    /// Needs Awake to have run; otherwise only an error is logged. An index of -1 or items.Count
    /// appends, and any other value goes to List.Insert, which throws for values below zero or
    /// above Count. Inserting an item that is already present adds a second entry.
    /// </summary>
    public void InsertListItem(Transform item, int index = -1, int layerToUse = -1)
    {
        if (_container != null)
        {
            if (layerToUse == -1)
            {
                layerToUse = itemLayer;
            }

            // Assigning parent keeps the world pose, so the local rotation is saved first and
            // written back, and the item keeps its rotation relative to the container.
            var localRotation = item.localRotation;
            item.parent = _container;
            item.localRotation = localRotation;

            if (item.parent.localScale == Vector3.zero)
            {
                Debug.LogWarning("You are adding to a list that is scaled to zero, so your items disappear", this);
            }

            // Sets the layer on the item and its children; with a layerToUse outside _validLayers
            // the entry is stored but IsItemValid rejects it, so it is not laid out or counted.
            Support.SetLayerRecursively(item, layerToUse);

            if (index == items.Count || index == -1)
            {
                items.Add(item);
            }
            else
            {
                items.Insert(index, item);
            }

            if (onItemAdded != null)
            {
                onItemAdded(item);
            }

            // insta true snaps IListItem entries straight to their new spot instead of only
            // setting desiredPosition.
            UpdateListItemPositions(true);
            UpdateContainerPosition();
        }
        else
        {
            Debug.LogError("Could not add list item because the container is null", this);
        }
    }

    public bool Contains(Transform item)
    {
        return items.Contains(item);
    }

    public int RemoveListItem(GameObject item)
    {
        return RemoveListItem(item.transform);
    }

    /// <summary>
    /// The index is read before removal, so the event and the return value give the old raw
    /// position in items, or -1 if absent. The item is unparented even when it is not in the list,
    /// and List.Remove drops only the first occurrence.
    /// </summary>
    public int RemoveListItem(Transform item)
    {
        var idx = GetItemIndex(item);

        item.transform.parent = null;
        items.Remove(item);

        UpdateListItemPositions();
        UpdateContainerPosition();

        if (onItemRemoved != null)
        {
            onItemRemoved(idx, item);
        }

        return idx;
    }
    
    /// <summary>
    /// Pressing F5 reapplies the serialized _direction and the snap spacing to the scrolling
    /// container and redoes layout and limits, so edited values of those fields take effect at
    /// runtime.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            scrollingContainer.direction = _direction;
            SetDistanceBetweenComponents(scrollingContainer);
            UpdateListItemPositions();
            UpdateContainerPosition();
        }
    }

    public void DestroyListItem(Transform item)
    {
        DestroyListItem(item.gameObject);
    }

    /// <summary>
    /// Removes first so layout and limits are computed without the item; Unity's Destroy takes
    /// effect at the end of the frame, and layout is then run once more.
    /// </summary>
    public void DestroyListItem(GameObject item)
    {
        RemoveListItem(item);
        Destroy(item);

        UpdateListItemPositions();
        UpdateContainerPosition();
    }

    /// <summary>
    /// Only empties items: the transforms stay children of the container and keep their positions,
    /// no onItemRemoved is raised, and the limits are not recomputed.
    /// </summary>
    public void RemoveAllListItems()
    {
        items.Clear();
    }

    /// <summary>
    /// Destroys the GameObject of each non-null entry, then empties items; no removal events fire
    /// and layout and scroll limits are not recomputed, so the old limits stay until the next
    /// insert or UpdateContainerPosition.
    /// </summary>
    public void DestroyAllListItems()
    {
        if (items.Count > 0)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }

            RemoveAllListItems();
        }
    }

    public void Clear()
    {
        DestroyAllListItems();
    }

    /// <summary>
    /// GetComponentInChildren also searches the entry itself; entries without a T are skipped, so
    /// indices in the result need not match items.
    /// </summary>
    public List<T> GetListItemComponents<T>() where T : Component
    {
        var components = new List<T>();

        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var component = item.GetComponentInChildren<T>();

            if (component != null)
            {
                components.Add(component);
            }
        }

        return components;
    }

    /// <summary>
    /// Returns the raw index in items, counting invalid entries too, unlike FindItem and
    /// FindItemIndexNearPosition, which count valid entries only; -1 when absent.
    /// </summary>
    public int GetItemIndex(Transform listItem)
    {
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];

            if (item != null)
            {
                if (item == listItem)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    public void UpdateListItemPositions(bool insta = false)
    {
        UpdateListItemPositions(Vector2.zero, items, insta);
    }

    /// <summary>
    /// Walks itemsToUpdate in order, placing each valid entry at the running x and y (z is kept)
    /// and then advancing along the scroll axis. The step is minus the entry's actualOffset plus
    /// its size plus the same actualOffset, so it equals the entry's size: with widths 100 and 80
    /// and Right spawning from zero, entries land at x 0, 100 and 180; with Left, at 0, -100 and
    /// -180.
    /// </summary>
    public void UpdateListItemPositions(Vector3 startPosition, List<Transform> itemsToUpdate, bool insta = false)
    {
        ISizable previousSizable = null;
        int validItems = 0;

        for (int i = 0; i < itemsToUpdate.Count; i++)
        {
            var listItem = itemsToUpdate[i];

            if (!IsItemValid(listItem))
            {
                continue;
            }

            // sizable is dereferenced here, so the template's GetSizable must return a sizable for
            // every valid entry.
            var sizable = _item.GetSizable(listItem);
            var previousSize = (Vector2) sizable.actualOffset;

            var itemLocalPos = listItem.localPosition;
            itemLocalPos.x = startPosition.x;
            itemLocalPos.y = startPosition.y;

            previousSizable = sizable;

            if (previousSizable != null)
            {
                switch (_direction)
                {
                    case ScrollingContainer.ScrollDirection.Horizontal:
                        startPosition = IncreaseHorizontalItemPosition(startPosition,
                            -previousSize.x, previousSizable.size.x + previousSizable.actualOffset.x);

                        break;

                    case ScrollingContainer.ScrollDirection.Vertical:
                        startPosition = IncreaseVerticalItemPosition(startPosition,
                            -previousSize.y, previousSizable.size.y + previousSizable.actualOffset.y);

                        break;
                }
            }

            var iListItem = listItem.GetInterfaceComponent<IListItem>();

            // Entries with IListItem only get a desiredPosition unless insta is set, and their
            // transform is left where it is; entries without it are moved at once.
            if (iListItem != null)
            {
                iListItem.desiredPosition = itemLocalPos;

                if (insta)
                {
                    listItem.localPosition = itemLocalPos;
                }
            }
            else
            {
                listItem.localPosition = itemLocalPos;
            }

            validItems++;
        }
    }

    /// <summary>
    /// Gives the position ScrollToItem scrolls the container to for the entry at raw index index.
    /// The running position starts at -_spawnOffset; from raw index 1 on, each valid entry adds
    /// minus its own offset plus the previous valid entry's size and offset, and the result is
    /// negated. With no offsets, Right direction and widths 100, 80, 60, index 2 gives 100 + 80 =
    /// 180 and returns (-180, 0). A negative or too large index runs to the last entry.
    /// </summary>
    public Vector2 FindItemIndexPosition(int index, List<Transform> items)
    {
        var listItemPos = -_spawnOffset;

        ISizable previousSizable = null;

        for (int i = 0; i < items.Count; i++)
        {
            var listItem = items[i];

            if (IsItemValid(listItem))
            {
                var sizable = _item.GetSizable(listItem);
                var previousSize = (Vector2) sizable.actualOffset;
                Vector2 previousOffset = Vector2.zero;
                Vector3 previousItemsSize = Vector2.zero;

                if (previousSizable != null)
                {
                    previousItemsSize = previousSizable.size;
                    previousOffset = (Vector2) previousSizable.actualOffset;
                }

                previousSizable = sizable;

                if (i > 0)
                {
                    switch (_direction)
                    {
                        case ScrollingContainer.ScrollDirection.Horizontal:
                            listItemPos = IncreaseHorizontalItemPosition(listItemPos,
                                -previousSize.x, previousItemsSize.x + previousOffset.x);

                            break;

                        case ScrollingContainer.ScrollDirection.Vertical:
                            listItemPos = IncreaseVerticalItemPosition(listItemPos,
                                -previousSize.y, previousItemsSize.y + previousOffset.y);

                            break;
                    }
                }
            }

            if (index == i)
            {
                break;
            }
        }

        return -listItemPos;
    }

    /// <summary>
    /// Returns the first valid entry in list order whose sized rectangle contains the screen point,
    /// or null; overlapping entries resolve to the earlier one.
    /// </summary>
    public Transform FindItemAtPosition(Vector2 screenPoint)
    {
        for (int i = 0; i < items.Count; i++)
        {
            var listItem = items[i];

            if (IsItemValid(listItem))
            {
                var sizable = _item.GetSizable(listItem);

                if (listItem.IsScreenPointInsideSquare(sizable.size, sizable.actualOffset, screenPoint))
                {
                    return listItem;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The key is the position among valid entries, the same count FindItem takes, not the raw
    /// index in items. Each centre uses desiredPosition when the entry has IListItem, so the target
    /// layout counts rather than a move in progress; centres go to world space through the
    /// container and are compared in x and y with the screen point mapped by SpriteCamera. An empty
    /// or all-invalid list gives (-1, null), and ties keep the earlier entry.
    /// </summary>
    public KeyValuePair<int, Transform> FindItemIndexNearPosition(Vector2 screenPoint)
    {
        int i = 0;
        var idx = -1;
        var nearestSqrMagnitude = float.MaxValue;
        Transform nearestItem = null;

        for (int j = 0; j < items.Count; j++)
        {
            var listItem = items[j];

            if (IsItemValid(listItem))
            {
                var itemPos = Vector3.zero;

                var sizable = _item.GetSizable(listItem);
                var iListItem = listItem.GetInterfaceComponent<IListItem>();

                if (iListItem != null)
                {
                    itemPos = iListItem.desiredPosition + listItem.CenterLocalPosition(sizable.size,
                        sizable.actualOffset);
                }
                else
                {
                    itemPos = listItem.localPosition + listItem.CenterLocalPosition(sizable.size,
                        sizable.actualOffset);
                }

                var containerScreenPos = scrollingContainer.container.LocalToWorldPosition(itemPos);
                var distance = (Vector2) (containerScreenPos - SpriteCamera.ScreenToWorldPoint(screenPoint));
                var sqrMagnitude = distance.sqrMagnitude;

                if (sqrMagnitude < nearestSqrMagnitude)
                {
                    nearestSqrMagnitude = sqrMagnitude;
                    idx = i;
                    nearestItem = listItem;
                }

                i++;
            }
        }
        
        return new KeyValuePair<int, Transform>(idx, nearestItem);
    }

    /// <summary>
    /// index counts valid entries only: with items [A, B (invalid), C], FindItem(1) returns C.
    /// Negative or too large values return null.
    /// </summary>
    public Transform FindItem(int index)
    {
        int i = 0;
        
        for (int j = 0; j < items.Count; j++)
        {
            var listItem = items[j];

            if (IsItemValid(listItem))
            {
                if (i == index)
                {
                    return listItem;
                }

                i++;
            }
        }

        return null;
    }

    /// <summary>
    /// Only the min and max limits are recomputed, plus the centring step in UpdateMinMaxPos;
    /// entries are not moved here.
    /// </summary>
    public void UpdateContainerPosition()
    {
        if (scrollingContainer != null)
        {
            UpdateMinMaxPos();
        }
        else
        {
            Debug.LogWarning("Could not find Scrolling Container", this);
        }
    }

    public void DebugLog(string text, UnityEngine.Object context)
    {
    }

    private void UpdateMinMaxPos()
    {
        // Uses the same spawn position and total size that UpdateScrollingContainer uses during
        // setup.
        var spawnPosition = GetSpawnPosition();
        var totalSize = CalculateTotalSize();

        scrollingContainer.containerMinPos = CalculateMinPos(spawnPosition, totalSize);
        scrollingContainer.containerMaxPos = CalculateMaxPos(spawnPosition, totalSize);

        // When a centred horizontal list is narrower than the view, the container is placed midway
        // between the limits. For example, with minimum x -50 and maximum 30, it is placed at (-50
        // + 30) / 2 = -10.
        if (_direction == ScrollingContainer.ScrollDirection.Horizontal &&
            _spawnHorizontalDirection == HorizontalDirection.Center)
        {
            if (totalSize.x < size.x)
            {
                var containerPosition = new Vector2(
                    (scrollingContainer.containerMinPos.x + scrollingContainer.containerMaxPos.x) / 2f,
                    scrollingContainer.containerMinPos.y);

                scrollingContainer.PositionContainer(containerPosition);
            }
        }
    }

    /// <summary>
    /// Sums sizes along the scroll axis and keeps the largest size across it; offsets are ignored.
    /// Horizontal entries of 100x40 and 80x60 give (180, 60), and no valid entries give zero.
    /// </summary>
    private Vector2 CalculateTotalSize()
    {
        var totalSize = Vector2.zero;
        var totalItems = 0;

        for (int i = 0; i < items.Count; i++)
        {
            var listItem = items[i];

            if (IsItemValid(listItem))
            {
                totalItems++;

                var sizable = _item.GetSizable(listItem);

                switch (_direction)
                {
                    case ScrollingContainer.ScrollDirection.Horizontal:

                        totalSize.x += sizable.size.x;

                        if (sizable.size.y > totalSize.y)
                        {
                            totalSize.y = sizable.size.y;
                        }

                        break;

                    case ScrollingContainer.ScrollDirection.Vertical:

                        totalSize.y += sizable.size.y;

                        if (sizable.size.x > totalSize.x)
                        {
                            totalSize.x = sizable.size.x;
                        }

                        break;
                }

            }
        }

        return totalSize;
    }

    /// <summary>
    /// The cross axis is pinned to the spawn position and only the scroll axis gets a range;
    /// vertical directions are compared against HorizontalDirection values by their int.
    /// </summary>
    private Vector2 CalculateMinPos(Vector2 spawnPosition, Vector2 totalSize)
    {
        var pos = Vector2.zero;

        if (_direction == ScrollingContainer.ScrollDirection.Horizontal)
        {
            pos.y = spawnPosition.y;
            pos.x = CalculateMinPos(size.x, actualOffset.x, spawnPosition.x, totalSize.x, item.size.x,
                (int) _spawnHorizontalDirection);
        }
        else
        {
            pos.x = spawnPosition.x;
            pos.y = CalculateMinPos(size.y, actualOffset.y, spawnPosition.y, totalSize.y, item.size.y,
                (int) _spawnVerticalDirection);
        }

        return pos;
    }

    /// <summary>
    /// For Right without _keepPosition, content longer than the view gives spawn - total +
    /// listSize: spawn 0, view 300 and content 500 give -200, which scrolls the end of the content
    /// to the far edge. With _keepPosition it is spawn - total + itemSize, so five 100-wide entries
    /// give -400 and the last entry can reach the spawn point; itemCount counts valid entries, so
    /// an empty list stays at spawn. itemSize is the template's size, not each entry's.
    /// </summary>
    private float CalculateMinPos(float listSize, float actualListOffset, float spawnPosition, float totalSize,
        float itemSize, int direction)
    {
        var minPos = 0f;

        // Entries spawned Right (or Up, the same int) lie past the spawn point, so the container
        // scrolls below it; Left (or Down) ones take the last branch and it scrolls above it.
        if (direction == (int) HorizontalDirection.Right)
        {
            if (_keepPosition)
            {
                minPos = ((itemCount > 0 ? -totalSize + itemSize : 0f) + spawnPosition);
            }
            else
            {
                if (totalSize >= listSize)
                {
                    minPos = spawnPosition - totalSize + listSize;
                }
                else
                {
                    minPos = spawnPosition;
                }
            }
        }
        else if (direction == (int) HorizontalDirection.Center)
        {
            if (_keepPosition)
            {
                minPos = ((itemCount > 0 ? -totalSize + itemSize : 0f) + spawnPosition);
            }
            else
            {
                if (totalSize >= listSize)
                {
                    // Content 500 in a 300 view with 100-wide template items gives -500 + 150 +
                    // 100 = -250.
                    minPos = (-totalSize + listSize / 2f + itemSize);
                }
                else
                {
                    // Content 200 with 100-wide items from spawn 0 gives -100 + 50 = -50;
                    // CalculateMaxPos returns the same value here, so this case gets no scroll
                    // range.
                    minPos = spawnPosition - totalSize / 2f + itemSize / 2f;
                }
            }
        }
        else
        {
            // Left (and Down, by int) spawning keeps the minimum at the spawn point in every case.
            if (_keepPosition)
            {
                minPos = spawnPosition;
            }
            else
            {
                if (totalSize >= listSize)
                {
                    minPos = spawnPosition;
                }
                else
                {
                    minPos = spawnPosition;
                }
            }
        }

        return minPos;
    }

    private Vector2 CalculateMaxPos(Vector2 spawnPosition, Vector2 totalSize)
    {
        var pos = Vector2.zero;
        var itemAnchorPosition = item.size + (Vector2) item.actualOffset;

        if (_direction == ScrollingContainer.ScrollDirection.Horizontal)
        {
            pos.y = spawnPosition.y;
            pos.x = CalculateMaxPos(size.x, actualOffset.x, spawnPosition.x, totalSize.x, item.size.x,
                itemAnchorPosition.x, (int) _spawnHorizontalDirection);
        }
        else
        {
            pos.x = spawnPosition.x;
            pos.y = CalculateMaxPos(size.y, actualOffset.y, spawnPosition.y, totalSize.y, item.size.y,
                itemAnchorPosition.y, (int) _spawnVerticalDirection);
        }

        return pos;
    }

    /// <summary>
    /// Right always pins the maximum to spawn, so with the minimum above the container scrolls
    /// between spawn - total + listSize and spawn. For Left (and Down) without _keepPosition,
    /// content 500 in a 300 view from spawn 0 gives 200; at or below the view size it stays at
    /// spawn. With _keepPosition, five 100-wide entries give 400, enough to bring the last entry to
    /// spawn.
    /// </summary>
    private float CalculateMaxPos(float listSize, float actualListOffset, float spawnPosition, float totalSize,
        float itemSize, float itemAnchorPosition, int direction)
    {
        float maxPos;

        if (direction == (int) HorizontalDirection.Right)
        {
            if (_keepPosition)
            {
                maxPos = spawnPosition;
            }
            else
            {
                maxPos = spawnPosition;
            }
        }
        else if (direction == (int) HorizontalDirection.Center)
        {
            if (_keepPosition)
            {
                maxPos = spawnPosition;
            }
            else
            {
                if (totalSize >= listSize)
                {
                    maxPos = spawnPosition;
                }
                else
                {
                    maxPos = spawnPosition - totalSize / 2f + itemSize / 2f;
                }
            }
        }
        else
        {
            if (_keepPosition)
            {
                maxPos = totalSize - itemSize + spawnPosition;
            }
            else
            {
                if (totalSize > listSize)
                {
                    maxPos = spawnPosition + totalSize - listSize;
                }
                else
                {
                    maxPos = spawnPosition;
                }
            }
        }

        return maxPos;
    }

    /// <summary>
    /// Added to the list's own GameObject and configured straight away.
    /// </summary>
    private ClipRegion AddClipRegion()
    {
        var region = _list.AddComponent<ClipRegion>();

        UpdateClipRegion(region);
        return region;
    }

    /// <summary>
    /// Does nothing for null, which is the case when _useClipRegion is false. The layer mask holds
    /// only itemLayer's bit, so itemLayer 8 gives 256; entries on other valid layers are not in the
    /// mask.
    /// </summary>
    private void UpdateClipRegion(ClipRegion region)
    {
        if (region != null)
        {
            region.size = size;
            region.offset = actualOffset;
            region.stretch = stretch;
            region.layerMask = 1 << itemLayer;
            region.color = color;
            region.baseMaterial = _baseMaterial;
            region.shader = _shader;
            region.isUseDepthBuffer = _isUseDepthBuffer;

            region.UpdateCamera();
        }
    }

    /// <summary>
    /// The ScrollingContainer is configured before the child exists, so its first limits come from
    /// whatever items holds at that point. The new child takes the list's layer and a zero local
    /// pose and is set as the scroll target before MoveToMinPos or MoveToMaxPos picks the starting
    /// end: Left and Down start at the minimum, every other spawn direction at the maximum.
    /// </summary>
    private ScrollingContainer AddScrollingContainer(string containerName)
    {
        var scrolling = _list.AddComponent<ScrollingContainer>();

        UpdateScrollingContainer(scrolling);

        var cont = transform.CreateChild(containerName);
        cont.layer = gameObject.layer;

        _container = cont.transform;
        _container.localPosition = Vector3.zero;
        _container.localRotation = Quaternion.identity;

        scrolling.container = _container;

        if (_direction == ScrollingContainer.ScrollDirection.Horizontal)
        {
            if (_spawnHorizontalDirection == HorizontalDirection.Left)
            {
                scrolling.MoveToMinPos();
            }
            else if (_spawnHorizontalDirection == HorizontalDirection.Center)
            {
                scrolling.MoveToMaxPos();
            }
            else
            {
                scrolling.MoveToMaxPos();
            }
        }
        else
        {
            if (_spawnVerticalDirection == VerticalDirection.Down)
            {
                scrolling.MoveToMinPos();
            }
            else
            {
                scrolling.MoveToMaxPos();
            }
        }

        return scrolling;
    }

    /// <summary>
    /// Copies the list's current stretch, size, offset and alignment, so Stretch must have run
    /// first for fresh values; it passes offset where UpdateClipRegion passes actualOffset. Limits
    /// are recomputed as in UpdateMinMaxPos but without the centring step.
    /// </summary>
    private void UpdateScrollingContainer(ScrollingContainer scrolling)
    {
        if (scrolling != null)
        {
            scrolling.stretch = stretch;
            scrolling.size = size;
            scrolling.offset = offset;
            scrolling.horizontalAlignment = horizontalAlignment;
            scrolling.verticalAlignment = verticalAlignment;
            scrolling.isEatInput = _isEatInput;
            scrolling.stopIfOutsideClickArea = _stopIfOutsideClickArea;

            var spawnPosition = GetSpawnPosition();
            var totalSize = CalculateTotalSize();

            scrolling.containerMinPos = CalculateMinPos(spawnPosition, totalSize);
            scrolling.containerMaxPos = CalculateMaxPos(spawnPosition, totalSize);
            scrolling.falloffFactor = _falloffFactor;

            SetDistanceBetweenComponents(scrolling);

            scrolling.direction = _direction;
        }
    }

    /// <summary>
    /// The mouse scroll speed is the template's height even for horizontal lists. With _isSnap the
    /// template's full size becomes the distance between components; otherwise it is zero.
    /// </summary>
    private void SetDistanceBetweenComponents(ScrollingContainer scrolling)
    {
        scrolling.mouseScrollSpeed = item.size.y;

        if (_isSnap)
        {
            scrolling.containerComponentsDistance = item.size;
        }
        else
        {
            scrolling.containerComponentsDistance = Vector2.zero;
        }
    }

    /// <summary>
    /// index is a raw index into listItems, which need not be items; the target comes from
    /// FindItemIndexPosition.
    /// </summary>
    public void ScrollToItem(int index, List<Transform> listItems, float scrollTime = 0.25f)
    {
        var nextItemPos = FindItemIndexPosition(index, listItems);
        scrollingContainer.ScrollToPosition(nextItemPos, scrollTime);
    }

    /// <summary>
    /// The spawn point is the list's actualOffset minus the offset Support.GetActualOffset returns
    /// for the negated _spawnOffset under the spawn alignments.
    /// </summary>
    public Vector2 GetSpawnPosition()
    {
        return actualOffset - Support.GetActualOffset(size, -_spawnOffset,
                   _spawnVerticalAlignment, _spawnHorizontalAlignment);
    }

    public Vector2 GetItemAnchorPosition()
    {
        return GetStartPosition(GetSpawnPosition(), items);
    }

    /// <summary>
    /// Adds to the anchor either the first entry's own size and offset, for dynamic-size templates
    /// whose first entry has an ISizable, or the template's actualOffset.
    /// </summary>
    public Vector2 GetStartPosition(Vector3 anchor, List<Transform> listItems)
    {
        var pos = (Vector2) anchor;

        if (item.isUseDynamicSize && listItems != null && listItems.Count > 0 &&
            listItems[0] != null && listItems[0].GetInterfaceComponent<ISizable>() != null)
        {
            pos += CalculateStartOffsetFromDynamicPosition(listItems);
        }
        else
        {
            pos += (Vector2) item.actualOffset;
        }

        return pos;
    }

    /// <summary>
    /// Size plus offset of the first entry, keeping only the scroll axis: size (100, 40) and offset
    /// (-50, -20) give (50, 20), which a horizontal list turns into (50, 0).
    /// </summary>
    private Vector2 CalculateStartOffsetFromDynamicPosition(List<Transform> listItems)
    {
        var sizable = listItems[0].GetInterfaceComponent<ISizable>();
        Vector3 pos = Vector3.zero;

        if (sizable != null)
        {
            pos = sizable.size + (Vector2) sizable.actualOffset;

            switch (_direction)
            {
                case ScrollingContainer.ScrollDirection.Horizontal:
                    pos.y = 0f;
                    break;

                case ScrollingContainer.ScrollDirection.Vertical:
                    pos.x = 0f;
                    break;
            }
        }

        return pos;
    }

    /// <summary>
    /// Left moves x down by both amounts; Right and Center move it up, so Center lays out like
    /// Right and only the limits differ.
    /// </summary>
    private Vector2 IncreaseHorizontalItemPosition(Vector2 startPosition, float currentItemOffset,
        float previousItemOffset)
    {
        switch (_spawnHorizontalDirection)
        {
            case HorizontalDirection.Left:

                startPosition.x -= currentItemOffset;
                startPosition.x -= previousItemOffset;

                break;

            case HorizontalDirection.Right:

                startPosition.x += currentItemOffset;
                startPosition.x += previousItemOffset;

                break;

            case HorizontalDirection.Center:

                startPosition.x += currentItemOffset;
                startPosition.x += previousItemOffset;

                break;
        }

        return startPosition;
    }

    /// <summary>
    /// Up moves y up and Down moves it down; any other value leaves the position unchanged.
    /// </summary>
    private Vector2 IncreaseVerticalItemPosition(Vector2 startPosition, float currentItemOffset,
        float previousItemOffset)
    {
        switch (_spawnVerticalDirection)
        {
            case VerticalDirection.Up:

                startPosition.y += currentItemOffset;
                startPosition.y += previousItemOffset;

                break;

            case VerticalDirection.Down:

                startPosition.y -= currentItemOffset;
                startPosition.y -= previousItemOffset;

                break;
        }

        return startPosition;
    }

    /// <summary>
    /// With a sizable, IsSizableInsideSquare tests it against the list's actualSize and
    /// actualOffset; otherwise a world rect is built from the list's position shifted by
    /// actualOffset with actualSize and tested by Support.IsInsideRect.
    /// </summary>
    public bool IsItemInside(Transform item)
    {
        var sizable = this.item.GetSizable(item);

        if (sizable != null)
        {
            return base.transform.IsSizableInsideSquare(actualSize, actualOffset, this.item.GetSizable(item), item);
        }

        var listPos = base.transform.position;
        var listRect = new Rect(listPos.x + actualOffset.x, listPos.y + actualOffset.y, actualSize.x, actualSize.y);
        return Support.IsInsideRect(listRect, item, sizable);
    }

    /// <summary>
    /// hideFlags is DontSaveInEditor only while Setup runs and is reset to None afterwards;
    /// OnGameViewPresetCallbackComplete follows the same pattern.
    /// </summary>
    public override void OnGameViewPresetChanged(Vector2 screen)
    {
        hideFlags = HideFlags.DontSaveInEditor;

        Setup();

        hideFlags = HideFlags.None;
    }

    public override void OnGameViewPresetCallbackComplete()
    {
        hideFlags = HideFlags.DontSaveInEditor;

        Setup();

        hideFlags = HideFlags.None;
    }

    /// <summary>
    /// Unity calls OnEnable after Awake, so the container and clip region exist when Setup first
    /// runs.
    /// </summary>
    public void OnEnable()
    {
        Setup();
    }

    /// <summary>
    /// Stretch runs first so the size and offsets copied into the clip region and scrolling
    /// container are current.
    /// </summary>
    public void Setup()
    {
        Stretch();
        UpdateClipRegion(_clipRegion);
        UpdateScrollingContainer(scrollingContainer);
    }

    /// <summary>
    /// Forwards to the scrolling container that Awake created.
    /// </summary>
    public void CancelInput()
    {
        scrollingContainer.CancelInput();
    }
}
