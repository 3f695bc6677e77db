using UnityEngine;
using System.Collections;

/// <summary>
/// Disable this Gameobject after a given time
/// </summary>
public class GUIAutoDisable : MonoBehaviour {
    [SerializeField]
    private float _duration = 1;

    void OnEnable() {
        // Re-enabling restarts the timer, so the object stays active for the full duration after
        // each enable.
        StopAllCoroutines();
        StartCoroutine(WaitAndDiable());
    }

    private IEnumerator WaitAndDiable() {
        yield return new WaitForSeconds(_duration);
        gameObject.SetActive(false);
    }
}
