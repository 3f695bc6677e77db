/*
 * Spawns, opens, closes and destroys the gizmo sets attached to each handler, keeping one list per
 * handler in _items. The first Open for a handler instantiates the given prefabs, then the
 * configured distance and position prefabs, and parents the copies under the handler's gizmo
 * transform; later calls only reopen that same list. Close animates the gizmos shut but keeps them
 * registered, while DestroyGizmos removes both the objects and the entry. The manager itself is
 * the MonoBehaviour that hosts every open and close coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using ValneZo;

public class GizmoManager : SingletonMonoBehaviour<GizmoManager>
{
    [SerializeField]
    DistanceGizmo[] _distanceGizmos;
    [SerializeField]
    PositionGizmo[] _positionGizmos;

    /// <summary>
    /// One entry per handler; each list keeps spawn order and stays fixed until DestroyGizmos
    /// removes the entry.
    /// </summary>
    readonly Dictionary<IGizmoHandler, List<IGizmo>> _items = new Dictionary<IGizmoHandler, List<IGizmo>>();

    // returns true if spawned, false if already exists
    public bool Open(IGizmoHandler item, Vector3 position, params IGizmo[] gizmoPrefabs)
    {
        bool success = false;

        if (item != null)
        {
            List<IGizmo> spawnedGizmos = null;
            // The prefab argument is used only on the first call; for a handler already in the map
            // it is ignored and the existing gizmos are reopened.
            if (!_items.TryGetValue(item, out spawnedGizmos))
            {
                // Capacity is an upper bound; prefabs refused by CanGizmoSpawn leave part of it
                // unused.
                spawnedGizmos = new List<IGizmo>(gizmoPrefabs.Length + _distanceGizmos.Length + _positionGizmos.Length);
                SpawnGizmos(item, position, spawnedGizmos, gizmoPrefabs);
                SpawnGizmos(item, position, spawnedGizmos, _distanceGizmos);
                SpawnGizmos(item, position, spawnedGizmos, _positionGizmos);

                _items.Add(item, spawnedGizmos);

                success = true;
            }

            // Runs on both paths, so a repeat call still reopens the gizmos but returns false.
            OpenGizmos(item, spawnedGizmos);
        }

        return success;
    }

    // called if the item already exists
    public bool Open(IGizmoHandler item)
    {
        List<IGizmo> spawnedGizmos = null;
        // A null item throws here because Dictionary lookups reject null keys; only the spawning
        // overload checks for null.
        if (_items.TryGetValue(item, out spawnedGizmos))
        {
            OpenGizmos(item, spawnedGizmos);

            return true;
        }

        return false;
    }

    private void OpenGizmos(IGizmoHandler item, List<IGizmo> spawnedGizmos)
    {
        for (int i = 0; i < spawnedGizmos.Count; i++)
        {
            IGizmo spawned = spawnedGizmos[i];
            spawned.Open(this, item);
            // The handler hears OnGizmoOpen as the gizmo starts opening; OnGizmoOpened comes later
            // from the gizmo itself.
            item.OnGizmoOpen(spawned);
        }
    }

    private void SpawnGizmos(IGizmoHandler item, Vector3 position, List<IGizmo> spawnedGizmos, params IGizmo[] gizmoPrefabs)
    {
        int count = gizmoPrefabs.Length;
        for (int i = 0; i < count; i++)
        {
            IGizmo prefab = gizmoPrefabs[i];
            // Depth adds up across the array, even for refused prefabs. Because position is a
            // per-call copy, each array starts from the caller's z. Example: depths 1 and 2 give
            // z+1, then z+3.
            position.z += prefab.depth;

            if (item.CanGizmoSpawn(prefab))
            {
                GameObject gameObject = Instantiate(prefab.gizmo, position, item.gizmoTransform.rotation) as GameObject;
                if (gameObject != null)
                {
                    gameObject.transform.parent = item.gizmoTransform;
                    // Starts at the minimum scale, so the open animation grows it from there.
                    gameObject.transform.localScale = prefab.MinimumScale();

                    // The clone takes the prefab's settings but owns the new object; the prefab
                    // itself is never registered.
                    IGizmo clone = prefab.CreateCopy(gameObject);
                    clone.UpdateRotation();

                    spawnedGizmos.Add(clone);

                    item.OnGizmoAdded(clone);
                }
            }
        }
    }

    #region IsOpen
    public bool IsOpen(IGizmoHandler item)
    {
        List<IGizmo> spawnedGizmos = null;
        if (_items.TryGetValue(item, out spawnedGizmos))
        {
            bool isOpen = true;
            foreach (AbstractGizmo gizmo in spawnedGizmos)
            {
                // True only if every gizmo is open or opening and none is closing; an empty list
                // yields true. Example: one open gizmo and one closing gizmo give false.
                isOpen &= ((gizmo.isOpen || gizmo.isOpening) && !gizmo.isClosing);
            }
            return isOpen;
        }

        return false;
    }
    #endregion

    #region Update Position and Rotation
    public void UpdatePosition(IGizmoHandler item)
    {
        List<IGizmo> spawnedGizmos = null;
        if (_items.TryGetValue(item, out spawnedGizmos))
        {
            UpdateGizmoPositions(spawnedGizmos);
        }
    }

    private void UpdateGizmoPositions(List<IGizmo> spawnedGizmos)
    {
        for (int i = 0; i < spawnedGizmos.Count; i++)
        {
            IGizmo spawned = spawnedGizmos[i];
            // Gizmos that are still animating or are closed are skipped; only fully opened ones
            // are moved to their resting spot.
            if (spawned.isOpen)
            {
                spawned.UpdatePosition();
            }
        }
    }

    public void UpdateRotation(IGizmoHandler item)
    {
        List<IGizmo> spawnedGizmos = null;
        if (_items.TryGetValue(item, out spawnedGizmos))
        {
            UpdateGizmoRotations(spawnedGizmos);
        }
    }

    private void UpdateGizmoRotations(List<IGizmo> spawnedGizmos)
    {
        for (int i = 0; i < spawnedGizmos.Count; i++)
        {
            IGizmo spawned = spawnedGizmos[i];
            if (spawned.isOpen)
            {
                spawned.UpdateRotation();
            }
        }
    }
    #endregion

    // returns true if closing, false if doesn't exist
    public bool Close(IGizmoHandler item)
    {
        List<IGizmo> spawnedGizmos = null;
        if (_items.TryGetValue(item, out spawnedGizmos))
        {
            // Entries stay in _items after closing, so Open(item) can reopen them later.
            CloseGizmos(item, spawnedGizmos);

            return true;
        }

        return false;
    }

    private void CloseGizmos(IGizmoHandler item, List<IGizmo> spawnedGizmos)
    {
        for (int i = 0; i < spawnedGizmos.Count; i++)
        {
            IGizmo spawned = spawnedGizmos[i];
            spawned.Close(this, item);
            item.OnGizmoClose(spawned);
        }
    }

    public bool DestroyGizmos(IGizmoHandler item)
    {
        if (item != null)
        {
            List<IGizmo> spawnedGizmos = null;
            if (_items.TryGetValue(item, out spawnedGizmos))
            {
                foreach (IGizmo gizmo in spawnedGizmos)
                {
                    // Unity's Destroy removes the objects at the end of the frame, while the entry
                    // below is dropped at once.
                    Destroy(gizmo.gizmo);
                }

                return _items.Remove(item);
            }
        }

        return false;
    }

    public GameObject CreateGizmoHandler(IGizmoTracker mainObject)
    {
        GameObject obj = transform.CreateChild("Gizmo Handler", typeof(GizmoHandlerComponent));
        // Assigned right after creation so the handler's LateUpdate has a tracker.
        obj.GetComponent<GizmoHandlerComponent>().mainObject = mainObject;
        return obj;
    }
    
    public void OnDrawGizmos()
    {
        // In play mode it draws a radius-10 sphere at each handler, plus each gizmo relative to
        // that handler. In edit mode it draws the configured prefabs relative to this manager.
        if (Application.isPlaying)
        {
            foreach(KeyValuePair<IGizmoHandler, List<IGizmo>> kvp in _items)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(kvp.Key.gizmoTransform.position, 10);

                Gizmos.color = Color.red;
                foreach(IGizmo gizmo in kvp.Value)
                {
                    gizmo.DrawGizmos(kvp.Key.gizmoTransform);
                }
            }
        }
        else
        {
            // debug meta
            if (_distanceGizmos != null)
            {
                Gizmos.color = Color.red;
                foreach (IGizmo gizmo in _distanceGizmos)
                {
                    gizmo.DrawGizmos(transform);
                }
            }

            if (_positionGizmos != null)
            {
                Gizmos.color = Color.yellow;
                foreach (IGizmo gizmo in _positionGizmos)
                {
                    gizmo.DrawGizmos(transform);
                }
            }
        }
    }
}
