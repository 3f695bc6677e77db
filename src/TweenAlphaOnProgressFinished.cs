/*
 * Fades the alpha of every IColorable found on the listed GameObjects once a ProgressBehaviour
 * completes. Each colorable gets its own coroutine, run on this component, going from min to max
 * alpha over the configured time and tween.
 */
using ValneZo;
using UnityEngine;

public class TweenAlphaOnProgressFinished : MonoBehaviour {
  [SerializeField] ProgressBehaviour _progress;
  [SerializeField] GameObject[] _gameObjectsToTween;
  [SerializeField] FloatTimeTween _tween;

  public void Awake() {
    if (_progress == null) {
      Debug.LogWarning("No progress assigned!", gameObject);
      return;
    }
    // Removing the handler first prevents a double subscription.
    _progress.onCompleted -= ProgressOnCompleted;
    _progress.onCompleted += ProgressOnCompleted;
  }

  public void OnDestroy() {
    if (_progress != null) 
      _progress.onCompleted -= ProgressOnCompleted;
  }

  void ProgressOnCompleted(ProgressBehaviour progressBehaviour) {
    for (int i = 0; i < _gameObjectsToTween.Length; i++) {
      var target = _gameObjectsToTween[i];
      foreach (var colorable in target.GetInterfaceComponents<IColorable>()) {
        // Once this object reports itself inactive, the handler returns entirely, so no later
        // colorable or target is tweened.
        if (!GameObjectUtility.IsActive(gameObject)) {
          return;
        }
        StartCoroutine(TweenUtility.TweenColorAlpha(colorable, _tween.min, _tween.max, _tween.time, _tween.tween, null));
      }
    }
  }
}
