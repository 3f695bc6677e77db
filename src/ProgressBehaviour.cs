/*
 * Drives one visual channel of a Transform from a progress value in 0..1. The channel is bar width
 * (ISizable size or localScale x), spin angle (z rotation), wheel depth (position z) or marker
 * offset (position x). Setting progress records the value currently shown and a timestamp; Update
 * then eases from that value toward the target over the tween's time and raises onUpdated each
 * frame. onStarted fires on a first write of 0 and onCompleted when progress reaches 1. Awake must
 * run before progress writes are accepted, because it snapshots the full-scale value that every
 * target is computed from.
 */
using ValneZo;
using UnityEngine;

/// Increases or decreases a Transform based on a float between 0 and 1.
/// Can use pure Transforms, or with 4.6.1+ RectTransform with stretch.
public class ProgressBehaviour : DebugMonoBehaviour {
  [SerializeField] ProgressType _type;
  /// For the increasing / decreasing Transform.
  [SerializeField] Transform _transformToProgress;
  /// <summary>
  /// When false, targets are negated, so the bar, marker and spin move the opposite way.
  /// </summary>
  [SerializeField] bool _isPositive = true;
  /// <summary>
  /// When true, onCompleted waits until the animation toward 1 finishes instead of firing as soon
  /// as progress is set to 1.
  /// </summary>
  [SerializeField] bool _isUseTweenAsProgress = false;
  [SerializeField] TimeTween _tween = new TimeTween(TweenType.EaseEnd, 2);
  /// Listen to these events if you need to monitor the progress.
  public event System.Action<ProgressBehaviour> onStarted;
  public event System.Action<ProgressBehaviour> onCompleted;
  public event System.Action<ProgressBehaviour> onUpdated;

  ISizable _sizableToProgress;
  float _progress;
  bool _hasStarted;
  /// <summary>
  /// Full-scale value snapshotted in Awake. Progress 1 maps to it, while progress 0 maps to zero
  /// for bar and marker, or to the starting angle or depth for spin and wheel.
  /// </summary>
  Vector3 _cached;
  /// <summary>
  /// The single axis value shown at the moment of the last progress write; eased animation starts
  /// from here.
  /// </summary>
  float _previous;
  /// <summary>
  /// Time of the last accepted progress change, or -1 while idle, in which case Update does
  /// nothing.
  /// </summary>
  float _updatedTime = -1;
  /// <summary>
  /// Set once the animation reaches its end, so Update stops redrawing after one final frame.
  /// </summary>
  bool _hasEnded = false;
  /// <summary>
  /// Stays false until Awake has cached the full-scale value, so progress writes made before then
  /// are dropped.
  /// </summary>
  bool _canStart = false;

  /// Which transform to change.
  public Transform transformToProgress {
    get { return _transformToProgress; }
    set { _transformToProgress = value; }
  }

  public TimeTween tween { get { return _tween; } set { _tween = value; } }
  /// Set the progress, if you are not using TimeTween.
  public float progress {
    get { return _progress; }
    set { if (_canStart) UpdateProgress(value); }
  }
  /// After the tween has been applied, get the tweened progress.
  public float tweenedProgress { get; private set; }

  /// Returns if the progress has finished.
  public bool isProgressCompleted {
    // Compares the stored, clamped value with 1, so a write of 1.3 also counts as complete.
    get { return Mathf.Abs(progress - 1) < float.Epsilon; }
  }
  
  public void Awake() {
    if (_transformToProgress == null) {
      // Defaults to this object's own transform.
      _transformToProgress = transform;
    }
    _cached = CacheProgress();
    _updatedTime = -1;
    _progress = 0;

    // Any IStretchable on the target has stretching switched off before the first draw.
    IStretchable stretchable = _transformToProgress.GetInterfaceComponent<IStretchable>();
    if (stretchable != null)
      stretchable.isStretchEnabled = false;

    // Draws the zero state immediately, using tween time 1.
    UpdateProgressTypes(_cached, _progress, 1);

    _canStart = true;
  }

  /// The current transform value.
  public Vector3 CacheProgress() {
    // Also refreshes _sizableToProgress, which decides whether bars use size or localScale in
    // every later update.
    _sizableToProgress = _transformToProgress.gameObject.GetInterfaceComponent<ISizable>();
    switch (_type) {
    case ProgressType.Bar:
      if (_sizableToProgress != null) {
        return _sizableToProgress.size;
      }
      else {
        return _transformToProgress.localScale;
      }
    case ProgressType.Spin:   return _transformToProgress.localEulerAngles;
    case ProgressType.Wheel:  return _transformToProgress.localPosition;
    case ProgressType.Marker: return _transformToProgress.localPosition;
    default: return Vector3.one;
    }
  }
  
  /// Caches the previous value. Used for TimeTween only.
  void SetPrevious() {
    // Reads only the single axis each type animates, matching what the UpdateProgress methods
    // write.
    switch (_type) {
    case ProgressType.Bar:
      if (_sizableToProgress != null) {
        _previous = _sizableToProgress.size.x;
      }
      else {
        _previous = _transformToProgress.localScale.x;
      }
      break;
    case ProgressType.Spin:   _previous = _transformToProgress.localEulerAngles.z; break;
    case ProgressType.Wheel:  _previous = _transformToProgress.localPosition.z; break;
    case ProgressType.Marker: _previous = _transformToProgress.localPosition.x; break;
    }
  }

  /// Update to the new progress.
  void UpdateProgress(float progress) {
    // Runs before the no-change check, so even an ignored write moves the tween start to the value
    // currently shown.
    SetPrevious();
    // onStarted fires once, on the first write of 0, even though that write changes nothing.
    if (Mathf.Abs(progress) < float.Epsilon && !_hasStarted) {
      _hasStarted = true;
      if (onStarted != null) {
        onStarted(this);
      }
    }
    // For example, with current progress 0.5, a write of 1.3 clamps to 1, differs by 0.5 and is
    // accepted; a second write of 1.3 is then ignored.
    float progressDifference = Mathf.Abs(_progress - Mathf.Clamp01(progress));
    if (progressDifference < float.Epsilon) {
      return;
    }
    // Restarts the tween clock, so Update animates from _previous toward the new target over
    // _tween.time.
    _updatedTime = Time.time;
    _progress = Mathf.Clamp01(progress);
    _hasEnded = false;
    if (!_isUseTweenAsProgress && isProgressCompleted) {
      FireOnCompleted();
    }
  }

  public void Update() {
    if (_updatedTime >= 0) {
      float timeTween = GetTweenTime();
      // Keeps redrawing while the tween position is below 1, plus one frame at exactly 1 before
      // _hasEnded is set, so the last drawn value is the final one.
      if (Mathf.Abs(timeTween - 1) > float.Epsilon || !_hasEnded) {
        UpdateProgressTypes(_cached, progress, timeTween);
        FireOnUpdated();
      }
      // Ending is flagged once per accepted change. With tween-as-progress enabled, this is where
      // onCompleted fires.
      if (timeTween >= 1 && !_hasEnded) {
        _hasEnded = true;
        if (_isUseTweenAsProgress && isProgressCompleted) {
          FireOnCompleted();
        }
      }
    }
  }

  void FireOnUpdated() {
    if (onUpdated != null) {
      onUpdated(this);
    }
  }

  void FireOnCompleted() {
    if (onCompleted != null) {
      onCompleted(this);
    }
  }

  /// <summary>
  /// A type with no case here draws nothing.
  /// </summary>
  void UpdateProgressTypes(Vector3 cached, float progress, float tweenTime) {
    switch (_type) {
      case ProgressType.Bar:    UpdateProgressBar(cached, progress, tweenTime); break;
      case ProgressType.Spin:   UpdateProgressSpin(cached, progress, tweenTime); break;
      case ProgressType.Wheel:  UpdateProgressWheel(cached, progress, tweenTime); break;
      case ProgressType.Marker: UpdateProgressMarker(cached, progress, tweenTime); break;
    }
  }

  void UpdateProgressMarker(Vector3 cached, float progress, float tweenTime) {
    var position = _transformToProgress.localPosition;
    Log("cached: " + cached.x + " progress: " + progress + " tweenTime: " + tweenTime);
    // For example, cached.x 200 and progress 0.25 give a target of 50, or -50 when not positive.
    var target = cached.x * (_isPositive ? progress : -progress);
    target = Tween(target, tweenTime);
    position.x = target;
    Log("markerPosition: " + position);
    _transformToProgress.localPosition = position;
    // Reports the fraction actually shown after easing, for example 100 of 200 gives 0.5.
    tweenedProgress = position.x / cached.x;
  }

  void UpdateProgressBar(Vector3 cached, float progress, float tweenTime) {
    // ISizable takes priority over localScale, matching what CacheProgress captured.
    if (_sizableToProgress != null) {
      UpdateProgressBarSize(cached, progress, tweenTime);
    }
    else if (_transformToProgress != null) {
      UpdateProgressBarScale(cached, progress, tweenTime);
    }
  }

  void UpdateProgressBarScale(Vector3 cached, float progress, float tweenTime) {
    Vector3 scale = _transformToProgress.localScale;
    float target = cached.x * (_isPositive ? progress : -progress);
    target = Tween(target, tweenTime);
    scale.x = target;
    _transformToProgress.localScale = scale;
    tweenedProgress = scale.x / cached.x;
  }

  void UpdateProgressBarSize(Vector3 cached, float progress, float tweenTime) {
    Vector3 size = _sizableToProgress.size;
    float target = cached.x * (_isPositive ? progress : -progress);
    target = Tween(target, tweenTime);
    size.x = target;
    _sizableToProgress.size = size;
    tweenedProgress = size.x / cached.x;
  }

  void UpdateProgressSpin(Vector3 cached, float progress, float tweenTime) {
    if (_transformToProgress != null) {
      Vector3 euler = _transformToProgress.localEulerAngles;
      // For example, a start angle of 30 and progress 0.5 give 210, or -150 when not positive.
      float target = cached.z + progress * (_isPositive ? 360 : -360);
      target = Tween(target, tweenTime);
      euler.z = Tween(target, tweenTime);
      _transformToProgress.localEulerAngles = euler;
      tweenedProgress = (euler.z - cached.z) / (_isPositive ? 360 : -360);
    }
  }

  void UpdateProgressWheel(Vector3 cached, float progress, float tweenTime) {
    Vector3 position = _transformToProgress.localPosition;
    // When positive, z moves toward zero by progress units: a cached -2 with progress 1 gives -1,
    // and a cached 2 gives 1. The negative direction moves z away from zero.
    if (cached.z.IsNegative()) {
      position.z = cached.z + progress * (_isPositive ? 1 : -1);
    }
    else {
      position.z = cached.z - progress * (_isPositive ? 1 : -1);
    }
    position.z = Tween(position.z, tweenTime);
    _transformToProgress.localPosition = position;
    // With cached -2 and a shown value of -1, this reports 0.5.
    tweenedProgress = position.z / cached.z;
  }

  /// <summary>
  /// A negative tweenTime returns the target directly, 0 returns the start value, and anything else
  /// eases between _previous and the target using the configured tween type.
  /// </summary>
  float Tween(float to, float tweenTime) {
    if (tweenTime < 0) {
      return to;
    }
    else if (Mathf.Abs(tweenTime) < float.Epsilon) {
      return _previous;
    }
    else {
      return Math.Tween(_previous, to, tweenTime, _tween.type);
    }
  }

  /// Resets back to zero.
  public void ResetProgress() {
    // Returns to idle and draws zero at once. _hasStarted stays set, so onStarted does not fire
    // again.
    _updatedTime = -1;
    _progress = 0;
    UpdateProgressTypes(_cached, 0, 1);
  }

  /// Only when using TimeTween.
  float GetTweenTime() {
    // With a zero tween duration, the current progress doubles as the easing position, for example
    // progress 0.5 eases halfway from _previous to the target.
    if (_updatedTime >= 0) {
      if (Mathf.Abs(_tween.time) < float.Epsilon) {
        return progress;
      }
      Log("time: " + (((Time.time - _updatedTime) / _tween.time)));
      // For example, a tween time of 2, a change at 10 s and a current time of 11 s give 0.5;
      // results are clamped to 0..1.
      return ((Time.time - _updatedTime) / _tween.time).ClampBetween0And1();
    }
    return -1;
  }

  /// Testing the progress with a custom progress and cached start value.
  public void TestProgress(Vector3 cached, float progress) {
    // Draws the given state at full tween time while the component is flagged DontSave, then sets
    // the flags to None rather than to whatever they were before.
    this.hideFlags = HideFlags.DontSave;
    UpdateProgressTypes(cached, progress, 1);
    this.hideFlags = HideFlags.None;
  }

  public void OnDestroy() {
    // Clears all subscribers so this destroyed component no longer holds references to its
    // listeners.
    onCompleted = null;
    onStarted = null;
    onUpdated = null;
  }
}
