/*
 * Keeps several id-keyed sets of items on one SpriteList and shows only the current set, moving
 * the items of every other set onto a hidden layer. ChangeList hides the old set, saving its
 * scroll position, then shows the new one and restores its position. Each switch fires
 * onListToggled and then onListChanged. The add, create, remove and destroy calls update both the
 * per-id container and the SpriteList, and they raise events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ValneZo;

public class MultiList : MonoBehaviour 
{
	[SerializeField]
	SpriteList _list;
	[SerializeField]
	LayerMask _hiddenLayerMask;
	/// <summary>
	/// Layer index given to items of sets that are not current; Awake fills it from
	/// _hiddenLayerMask, and hiddenLayer can replace it.
	/// </summary>
	int _hiddenLayer;
	/// <summary>
	/// Can name an id that has no container yet; nothing is shown then, and the counts read zero.
	/// </summary>
	string _currentId;
	/// <summary>
	/// One container per id, using the default case-sensitive string comparer, while IsCurrentId
	/// ignores case.
	/// </summary>
	readonly Dictionary<string,ScrollingContainerInstance> _listItems = new Dictionary<string, ScrollingContainerInstance>();
	
	public int hiddenLayer
	{
		get{return _hiddenLayer;}
		set{_hiddenLayer=value;}
	}

	public int currentListCount{get{return hasListItems ? GetCurrentListCount() : 0;}}
    int GetCurrentListCount()
    {
        ScrollingContainerInstance list = null;
        if (_listItems.TryGetValue(_currentId, out list))
            return list.Count;
        return 0;
    }

    public List<Transform> currentListItems { get { return hasListItems ? _listItems[_currentId].items : new List<Transform>(); } }

    /// <summary>
    /// Guards the lookups in currentListCount and currentListItems; an empty current id, or one
    /// with no container, gives 0 and a new empty list.
    /// </summary>
    bool hasListItems { get { return !string.IsNullOrEmpty(_currentId) && _listItems.ContainsKey(_currentId); } }

    public event Action<ScrollingContainerInstance> onListChanged;
    public event Action<ScrollingContainerInstance, bool> onListToggled;
    public event Action<ScrollingContainerInstance, Transform, bool> onListItemAdded;
    public event Action<ScrollingContainerInstance, Transform> onListItemRemoved;

    public void Awake () {
		_hiddenLayer = Support.LayerMaskToLayer(_hiddenLayerMask);
	}

    void OnListToggled(ScrollingContainerInstance scrollingContainer, bool toggle)
    {
        // Save before hiding and restore once shown (below, within the shown set's limits), so each
        // set comes back where the user left it. Positions are clamped to the container limits in both directions.
        if (!toggle)
            scrollingContainer.SavePosition(_list);

        // A shown set uses the SpriteList's item layer and a hidden set uses the cached hidden
        // layer; every transform in the set is re-layered recursively.
        int layer = toggle ?
            _list.itemLayer :
            _hiddenLayer;
        for (int i = 0; i < scrollingContainer.Count; i++)
        {
            var child = scrollingContainer[i];
            Support.SetLayerRecursively(child, layer);
        }

        // Container limits are refreshed before LoadPosition, so the restored position is clamped
        // against the limits of the set now shown; items are then re-laid out.
        _list.UpdateContainerPosition();
        if (toggle)
            scrollingContainer.LoadPosition(_list);
        _list.UpdateListItemPositions(true);
    }

    /// <summary>
    /// Example: with "a" current, ChangeList("b") where "b" has no container hides "a", makes "b"
    /// current and returns true; with no current id and an unknown id it returns false.
    /// </summary>
    public bool ChangeList(string id)
    {
        if (IsCurrentId(id))
            return true;

        var changed = false;

        if(!string.IsNullOrEmpty(_currentId))
        {
            ToggleCurrent(false);
            changed = true;
        }

        // Set even when the id has no container, so items added under it later go straight onto
        // the visible layer.
        _currentId = id;

        if (!string.IsNullOrEmpty(id) && ContainsId(id))
        {
            ToggleCurrent(true);
            changed = true;
        }
        return changed;
    }

    public bool ContainsId(string id)
    {
        return _listItems.ContainsKey(id);
    }

    /// <summary>
    /// Does nothing when the current id is empty or has no container.
    /// </summary>
    public void ToggleCurrent(bool toggle)
    {
        if(!string.IsNullOrEmpty(_currentId))
        {
            ScrollingContainerInstance list = null;
            if (_listItems.TryGetValue(_currentId, out list))
            {
                OnListToggled(list, toggle);
                FireListToggled(list, toggle);
                FireListChanged(list);
            }
        }
    }

    void FireListChanged(ScrollingContainerInstance scrollingContainer)
    {
        if (onListChanged != null)
            onListChanged(scrollingContainer);
    }

    void FireListToggled(ScrollingContainerInstance scrollingContainer, bool toggle)
    {
        if (onListToggled != null)
            onListToggled(scrollingContainer, toggle);
    }

    void FireListItemAdded(ScrollingContainerInstance scrollingContainer, Transform item, bool isCurrent)
    {
        if (onListItemAdded != null)
            onListItemAdded(scrollingContainer, item, isCurrent);
    }

    void FireListItemRemoved(ScrollingContainerInstance scrollingContainer, Transform item)
    {
        if (onListItemRemoved != null)
            onListItemRemoved(scrollingContainer, item);
    }

    /// <summary>
    /// Shared by AddListItem and CreateListItem, which have already put the item on the SpriteList.
    /// For the current set, the saved position is refreshed from the live container.
    /// </summary>
    void AddItem(string id, Transform item)
    {
        var list = _listItems.TryToGetValueOrCreate(id);
        list.Add(item);
        var isCurrent = IsCurrentId(id);
        if(isCurrent)
            list.SavePosition(_list);
        FireListItemAdded(list, item, isCurrent);
        FireListChanged(list);
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id. Both events fire before the SpriteList is
    /// asked to destroy the item.
    /// </summary>
    public void DestroyListItem(string id,Transform item)
    {
        var list = _listItems[id];
        list.Remove(item);
        FireListItemRemoved(list, item);
        FireListChanged(list);

        _list.DestroyListItem(item);
    }

    public void DestroyListItem(string id, GameObject item)
    {
        DestroyListItem(id, item.transform);
    }

    public void AddListItem(string id, Transform item)
    {
        // The item is layered visible only if its id is current.
        _list.AddListItem(item, IsCurrentId(id) ? _list.itemLayer : _hiddenLayer);
        AddItem(id, item);
		foreach(Transform ch in item)
		{
			Debug.Log("3 child (" + ch + ") layer: " + LayerMask.LayerToName(ch.gameObject.layer), ch); 
		}
    }

    public void AddListItem(string id, GameObject item)
    {
        AddListItem(id, item.transform);
    }

    /// <summary>
    /// Logs an error and returns null for an empty id, a null prefab or a missing SpriteList;
    /// onCreated is passed on to the SpriteList.
    /// </summary>
    public GameObject CreateListItem(string id, GameObject itemPrefab, Action<GameObject> onCreated = null)
    {
        if(string.IsNullOrEmpty(id))
        {
            Debug.LogError("Cant create list item with no id", itemPrefab);
            return null;
        }

        if (itemPrefab == null)
        {
            Debug.LogError("Cant create a null list item", this);
            return null;
        }

        if (_list == null)
        {
            Debug.LogError("Cant create a list item without a list", this);
            return null;
        }
        var layer = IsCurrentId(id) ? _list.itemLayer : _hiddenLayer;
        var item = _list.CreateListItem(itemPrefab, onCreated, layer);
        AddItem(id, item.transform);
        return item;
    }

    public void ShowAndUpdateList(string __packageId)
    {
        if (!_listItems.ContainsKey(__packageId))
            return;

        var list = _listItems[__packageId];

        if(list != null ) 
        {
            foreach (var item in list.items)
            {
                _list.ShowAndUpdateListItem(item);
            }
        }
    }

    public bool IsCurrentId(string id)
    {
        // Ordinal match that ignores case; it is false whenever no id is current.
        return (_currentId != null) && _currentId.Equals(id, StringComparison.OrdinalIgnoreCase);
    }

    public bool IsCurrentContainer(ScrollingContainerInstance scrollingContainerInstance)
    {
        ScrollingContainerInstance list = null;
        if (_currentId != null && _listItems.TryGetValue(_currentId, out list))
            return scrollingContainerInstance == list;
        return false;
    }

    public bool Contains(string id, Transform item)
    {
        ScrollingContainerInstance list = null;
        if (_listItems.TryGetValue(id, out list))
            return list.Contains(item);
        return false;
    }

    public void RemoveListItem (string id, GameObject item)
    {
        RemoveListItem(id, item.transform);
    }

    /// <summary>
    /// An unknown id is tolerated here, only onListChanged fires, and the item leaves the
    /// SpriteList either way.
    /// </summary>
    public void RemoveListItem(string id, Transform item)
    {
        ScrollingContainerInstance list = null;
        if (_listItems.TryGetValue(id, out list))
        {
            list.Remove(item);
            FireListChanged(list);
        }
        _list.RemoveListItem(item);
    }

    /// <summary>
    /// Empties only this id's container, but the SpriteList call takes no id; DestroyAllListItems
    /// and Clear follow the same pattern.
    /// </summary>
    public void RemoveAllListItems(string id)
    {
        ScrollingContainerInstance list = null;
        if (_listItems.TryGetValue(id, out list))
        {
            list.Clear();
            FireListChanged(list);
        }
        _list.RemoveAllListItems();
    }

    public void DestroyAllListItems(string id)
    {
        ScrollingContainerInstance list = null;
        if (_listItems.TryGetValue(id, out list))
        {
            list.Clear();
            FireListChanged(list);
        }
        _list.DestroyAllListItems();
    }

    public void Clear (string id)    {
        ScrollingContainerInstance list = null;
        if (_listItems.TryGetValue(id, out list))
        {
            list.Clear();
            FireListChanged(list);
        }
        _list.Clear();
    }
}
