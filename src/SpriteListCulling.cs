/*
 * Moves each SpriteList item between the list's item layer and a culling layer, depending on
 * whether the list reports the item as inside. It also tells IListItem components when they become
 * shown or hidden. Items are checked as they are added, either directly or through the MultiList's
 * current list, and every item is rechecked on each scroll, scroll stop and list toggle. Handlers
 * are removed before being added so a second Awake or Start cannot subscribe twice, and OnDestroy
 * removes them.
 */
using System.Collections.Generic;
using UnityEngine;
using ValneZo;

public class SpriteListCulling : MonoBehaviour {
    [SerializeField] private SpriteList _list;
    [SerializeField] private MultiList _multiList;
    [SerializeField] private SpriteListSelection _selection;
    [SerializeField] private LayerMask _cullingLayer;

    public int cullingLayer { get; private set; }

    public void Awake()
    {
        cullingLayer = Support.LayerMaskToLayer(_cullingLayer);
        if (_multiList != null) {
            _multiList.onListToggled -= OnListToggled;
            _multiList.onListToggled += OnListToggled;

            _multiList.onListItemAdded -= OnMultiItemAdded;
            _multiList.onListItemAdded += OnMultiItemAdded;
        } else {
            _list.onItemAdded -= OnItemAdded;
            _list.onItemAdded += OnItemAdded;
        }

        if (_selection != null)
        {
            _selection.onSelectedChanged -= OnSelectedChanged;
            _selection.onSelectedChanged += OnSelectedChanged;
        }
    }

    public void Start() {
        // The culling layer is also resolved in Awake, so items added before Start are compared
        // against it in TryToCullItem.
        cullingLayer = Support.LayerMaskToLayer(_cullingLayer);
        // Registers the culling layer with the list before the scroll events are hooked.
        _list.AddValidlayer(cullingLayer);

        _list.scrollingContainer.onScroll -= OnScroll;
        _list.scrollingContainer.onScroll += OnScroll;


        _list.scrollingContainer.onScrollingStopped -= OnScroll;
        _list.scrollingContainer.onScrollingStopped += OnScroll;
    }

    /// <summary>
    /// Items added to lists other than the current one are ignored here.
    /// </summary>
    void OnMultiItemAdded(ScrollingContainerInstance container, Transform item, bool isCurrent) {
        if (isCurrent) {
            OnItemAdded(item);
        }
    }

    void OnItemAdded(Transform item)
    {
        var listItem = item.GetInterfaceComponent<IListItem>();
        if (listItem != null)
        {
            // Marking a new item as culled first means CullItem starts OnShow if the item lies
            // inside, and skips OnHide if it lies outside.
            listItem.isCulled = true;
        }
        TryToCullItem(item);
    }

    public void OnDestroy()
    {
        if (_list != null && _list.scrollingContainer != null)
        {
            _list.scrollingContainer.onScroll -= OnScroll;
            _list.scrollingContainer.onScrollingStopped -= OnScroll;
        }
        if (_multiList != null) {
            _multiList.onListToggled -= OnListToggled;
            _multiList.onListItemAdded -= OnMultiItemAdded;
        } else if (_list != null) {
            _list.onItemAdded -= OnItemAdded;
        }
        if (_selection != null)
        {
            _selection.onSelectedChanged -= OnSelectedChanged;
        }
    }

    void OnSelectedChanged(int arg1, Transform arg2)
    {

    }

    void TryToCullItem(Transform item)
    {
        // Items already moved to the culling layer are processed too, so they can be brought back
        // when they scroll inside.
        if (_list.IsItemValid(item) || item.gameObject.layer == cullingLayer) {
            CullItem(item);
        }
    }

    void CullItem(Transform item) {
        bool isInside = _list.IsItemInside(item);
        int targetLayer = isInside ? _list.itemLayer : cullingLayer;
        Support.SetLayerRecursively(item, targetLayer);
        var listItem = item.GetInterfaceComponent<IListItem>();
        if (listItem != null) {
            // Coroutines start only on a change of state, so repeated scroll events do not restart
            // OnShow or OnHide.
            if (isInside && listItem.isCulled) {
                listItem.isCulled = false;
                StartCoroutine(listItem.OnShow());
            } else if (!isInside && !listItem.isCulled) {
                listItem.isCulled = true;
                StartCoroutine(listItem.OnHide());
            }
        }
    }

    private void CullItems(List<Transform> items)
    {
        for (int i = 0; i < items.Count; i++) {
            var item = items[i];
            TryToCullItem(item);
        }
    }

    void OnScroll(Vector2 scrollVelocity) {
        CullItems(_list.items);
    }

    void OnListToggled(ScrollingContainerInstance scrollingContainerInstance, bool toggle)
    {
        // A toggle rechecks _list.items, the same collection that scrolling uses.
        CullItems(_list.items);
    }
}
