/*
 * Shakes the object around its starting local position. DoShake sets the strength to 1 and enables
 * the component. Each LateUpdate offsets the position by a random point in a circle of radius
 * strength times _strenght, then decays the strength.
 */
using UnityEngine;

public class GUIShake : MonoBehaviour {
    [SerializeField]
    private float _shakeStrenght;
    [SerializeField]
    private float _strenght = 10;
    [SerializeField]
    private float _speed = 2f;

    private Vector3 _originalPos;


	// Use this for initialization
	void Start () {
        _originalPos = transform.localPosition;
	}
	
    public void DoShake() {
        _shakeStrenght = 1f;
        enabled = true;
    }

	// Update is called once per frame
	void LateUpdate () {
        if (_shakeStrenght > 0.001f) {
            Vector2 v = Random.insideUnitCircle;

            _shakeStrenght = Mathf.Clamp01(_shakeStrenght);

            // Moves a fraction deltaTime times _speed toward 0; at 60 fps with speed 2, each frame
            // keeps about 97 percent.
            _shakeStrenght = Mathf.Lerp(_shakeStrenght, 0, Time.deltaTime * _speed);

            transform.localPosition = _originalPos + (Vector3)v * (_shakeStrenght * (_strenght));

            // Once an offset lands within 0.02 of the origin, the shake stops and the exact
            // position is restored.
            if (Vector3.Distance(transform.localPosition, _originalPos) < 0.02f) {
                enabled = false;
                transform.localPosition = _originalPos;
            }
        }
	}
}
