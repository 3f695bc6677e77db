/*
 * Adds the serialized transforms to a SpriteList at Start with layer -1; ArrangeItems lays out
 * just those transforms from the SpriteList's start position plus its offset.
 */
using UnityEngine;
using System.Linq;

public class PredefinedListItems : MonoBehaviour 
{
	[SerializeField]
	SpriteList _list;
	[SerializeField]
	Transform[] _predefinedListItems;
	
	public void Start () 
	{
		foreach(var item in _predefinedListItems)
		{
			_list.AddListItem(item, -1);
		}
	}

    public void ArrangeItems()
    {
        var spawnPosition = _list.GetSpawnPosition();
        var startPosition = _list.GetStartPosition(spawnPosition, _predefinedListItems.ToList()) + (Vector2)_list.offset;

        _list.UpdateListItemPositions(startPosition, _predefinedListItems.ToList(), false);
    }
}
