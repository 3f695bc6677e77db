using UnityEngine;

/// <summary>
/// An empty behaviour: a host for coroutines started by static code (GameService.Init).
/// </summary>
public class Dummy : MonoBehaviour
{
}
