/*
 * Gives a sprite list the size and offset of an item. When dynamic sizing is on and the item has
 * an ISizable component, that component's size and actualOffset are used; otherwise this
 * component's own size and actualOffset are used.
 */
using UnityEngine;
using ValneZo;

[System.Serializable]
public class SpriteListItem : StretchableComponent {
    [SerializeField] private LayerMask _layer;

    [SerializeField]
    private bool _isUseDynamicSize = true;

    public bool isUseDynamicSize
    {
        get
        {
            return _isUseDynamicSize;
        }
        set
        {
            _isUseDynamicSize = value;
        }
    }

    public LayerMask layer {
        get {
            return _layer;
        }
        set {
            _layer = value;
        }
    }

    public Vector2 ItemSize(Transform item)
    {
        if (isUseDynamicSize && item != null) {
            var itemSizable = item.GetInterfaceComponent<ISizable>();
            if (itemSizable != null)
            {
                return itemSizable.size;
            }
        }
        return size;
    }

    public Vector2 ItemOffset(Transform item)
    {
        if (isUseDynamicSize && item != null) {
            var itemSizable = item.GetInterfaceComponent<ISizable>();
            if (itemSizable != null) {
                return itemSizable.actualOffset;
            }
        }
        return actualOffset;
    }

    /// <summary>
    /// Returns the same choice as a single ISizable, so callers can read both values from one
    /// object; a null item falls back to this.
    /// </summary>
    public ISizable GetSizable(Transform item)
    {
        if (isUseDynamicSize && item != null) {
            var itemSizable = item.GetInterfaceComponent<ISizable>();
            if (itemSizable != null) {
                return itemSizable;
            }
        }
        return this;
    }
}
