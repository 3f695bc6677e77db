/*
 * Stacks dialogs in depth. GetWindowDepth counts one more open window and returns the transform's
 * x and y with a z 20 units lower on each call. WindowClosed counts one window closed and resets
 * the depth once none remain.
 */
using UnityEngine;

public class DialogManager : MonoBehaviour {
    private static int _windowCounter = 0;
    private static float _currentDepth;

    public static float currentDepth { get { return _currentDepth; } }
    public static int windowCounter { get { return _windowCounter; } }

    public static Vector3 GetWindowDepth(Transform __transform) {
        _windowCounter++;

        if (_windowCounter == 1)
            _currentDepth = 0;

        // For example, the first open window gets z -20 and the second gets -40.
        return new Vector3(__transform.position.x, __transform.position.y, _currentDepth -= 20);
    }


    public static void WindowClosed() {
        _windowCounter--;

        if (_windowCounter == 0) {
            _currentDepth = 0;
        }
    }

}
