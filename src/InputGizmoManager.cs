/*
 * Tracks which gizmo handler each input touch holds, keyed by the current input event index, and
 * caps how many are held at once. A press on a new handler first closes what that touch held. A
 * handler already held by another touch is moved to this touch. At the cap, one entry is evicted,
 * and then GizmoManager is asked to open the handler. RemoveGizmo and Clear release entries, and
 * RemoveGizmo also destroys the handler's gizmos.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ValneZo;

public class InputGizmoManager : StretchableSingletonBehaviour<InputGizmoManager>
{
    [SerializeField] bool _isOnlyInside;
    [SerializeField] int _maxGizmoCount = 2;

    Dictionary<int, IGizmoHandler> _currentGizmos = new Dictionary<int, IGizmoHandler>();

    public int currentGizmoCount { get { return _currentGizmos.Count; } }

    bool ContainsGizmo(int key, IGizmoHandler item)
    {
        return _currentGizmos.ContainsKey(key) && _currentGizmos[key] == item;
    }

    public bool UpdateGizmo(IGizmoHandler gizmoItem, bool isDown, Vector2 position, params IGizmo[] gizmos)
    {
        // Tests the screen point against this behaviour's own area; with _isOnlyInside set,
        // presses outside that area are ignored.
        bool isTouchedNewObject = transform.IsScreenPointInsideSquare(size, actualOffset, position);
        int index = InputController.Instance.currentEvent.index;
        bool isSameGizmo = ContainsGizmo(index, gizmoItem);

        // If only touches inside count and this one is outside, return no change
        if (!isTouchedNewObject
            && _isOnlyInside)
        {
            return false;
        }

        // Releases, and repeated presses on the handler this touch already holds, change nothing
        // and return false.
        if (isDown
            && !isSameGizmo)
        {
            IGizmoHandler added = null;

            // remove previous if there exists one
            if (_currentGizmos.TryGetValue(index, out added))
            {
                // The replaced handler is closed, not destroyed, so it can be reopened later.
                GizmoManager.Instance.Close(added);
                _currentGizmos.Remove(index);
            }

            // if the item is already held by another touch, move it to this one and return change
            if (_currentGizmos.ContainsValue(gizmoItem))
            {
                // Rekeyed to this touch and reported as a change without reopening, since its
                // gizmos are already open.
                int keyToRemove = GetKeyToRemove(gizmoItem);
                if (keyToRemove >= 0)
                {
                    _currentGizmos.Remove(keyToRemove);
                    _currentGizmos.Add(index, gizmoItem);

                    return true;
                }
            }

            // Example with _maxGizmoCount 2: touches 0 and 1 each hold a handler and touch 2
            // presses a third. Count 2 is not below 2, so whichever entry the dictionary
            // enumerates first is closed and dropped.
            if (!CanAddMoreGizmos())
            {
                KeyValuePair<int, IGizmoHandler> first = _currentGizmos.First();
                GizmoManager.Instance.Close(first.Value);
                _currentGizmos.Remove(first.Key);
            }

            _currentGizmos.Add(index, gizmoItem);
            // Passes on GizmoManager's result, which is false when the handler's gizmos already
            // existed and were only reopened.
            return GizmoManager.Instance.Open(gizmoItem, position, gizmos);
        }

        return false;
    }

    public void RemoveGizmo(IGizmoHandler handler)
    {
        int keyToRemove = GetKeyToRemove(handler);
        if (keyToRemove >= 0)
        {
            _currentGizmos.Remove(keyToRemove);
        }

        GizmoManager.Instance.DestroyGizmos(handler);
    }

    /// <summary>
    /// Returns the key of the last matching entry in enumeration order, or -1 when no touch holds
    /// the handler.
    /// </summary>
    int GetKeyToRemove(IGizmoHandler gizmoItem)
    {
        int keyToRemove = -1;
        foreach (KeyValuePair<int, IGizmoHandler> kvp in _currentGizmos)
        {
            if (kvp.Value == gizmoItem)
            {
                keyToRemove = kvp.Key;
            }
        }
        return keyToRemove;
    }

    bool CanAddMoreGizmos()
    {
        return _currentGizmos.Count < _maxGizmoCount;
    }

    public void Clear()
    {
        foreach (KeyValuePair<int, IGizmoHandler> kvp in _currentGizmos)
        {
            GizmoManager.Instance.Close(kvp.Value);
        }
        _currentGizmos.Clear();
    }
}
