/*
 * Shows a ProgressBehaviour's value as a percentage in a BitmapText by rewriting one format
 * parameter whenever onUpdated fires.
 */
using UnityEngine;

public class ProgressText : MonoBehaviour {
  [SerializeField] ProgressBehaviour _progress;
  [SerializeField] BitmapText _text;
  [SerializeField] string _format;

  object[] _textParameter = new object[] { 0 };

  public void Start() {
    if (_text != null && _progress != null) {
      _text.text = _format;
      _text.parameters = _textParameter;
      OnUpdateText(_progress);
      // Removing the handler first ensures it is attached only once.
      _progress.onUpdated -= OnUpdateText;
      _progress.onUpdated += OnUpdateText;
    }
  }

  void OnUpdateText(ProgressBehaviour progressBehaviour) {
    if (_text != null) {
      // For example, progress 0.42 gives 42. The same array is reassigned every time.
      _textParameter[0] = progressBehaviour.progress * 100;
      _text.parameters = _textParameter;
    }
  }
}
