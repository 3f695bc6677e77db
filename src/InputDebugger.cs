/*
 * Registers as a default handler and records the latest world position of each input index,
 * drawing a wire sphere at each one. It always returns false, so it never consumes an event.
 */
using ValneZo;
using System.Collections.Generic;
using UnityEngine;

public class InputDebugger : SingletonSpawnBehaviour<InputDebugger>, IInputDepth
{
    Dictionary<int, Vector2> _inputPosition = new Dictionary<int, Vector2>();

    float _cachedDepth;

    public void Awake()
    {
        InputController.Instance.Register(HandleInput, this);
    }

    private bool HandleInput(InputEventData __event)
    {
        int key = InputController.Instance.currentEvent.index;
        // Positions are never removed, so each index keeps its last position after its input ends.
        _inputPosition.TryToSetValueOrAdd(key, (Vector2)SpriteCamera.ScreenToWorldPoint(__event.pos));
        return false;
    }

    public void OnDrawGizmos()
    {
        foreach (var inputPos in _inputPosition)
        {
            Gizmos.DrawWireSphere(inputPos.Value, 10f);
        }
    }

    public void CacheDepth()
    {
        Instance._cachedDepth = SpriteCamera.WorldToLocalPosition(Instance.transform.position).z;
    }
    public float depth { get { return _cachedDepth; } }
}
