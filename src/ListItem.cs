/*
 * A list entry that can show or hide its renderers, scale itself when lifted out of or docked back
 * into a list, pulse in scale while undocked, and glide toward desiredPosition.
 */
using ValneZo;
using System.Collections;
using UnityEngine;

public class ListItem : StretchableBehaviour, IListDragItem, IListItem
{
    [SerializeField] private Renderer[] _renderersToHide;
    [SerializeField] private Vector3Tween _scaleDockTween;
    [SerializeField] private float _dockScaleTime;
    [SerializeField] private Vector3Tween _scaleDragTween;
    
    [SerializeField] private float _moveSpeed = 1200.0f;
    [SerializeField] private bool _isDraggable = true;

    public float moveSpeed { get { return _moveSpeed; } set { _moveSpeed = value; }}
	public bool isDraggable { 
        get { return _isDraggable; }
	    set { _isDraggable = value; }
	}
    public bool isCulled { get; set; }
    public Vector3 desiredPosition { get; set; }
    private bool _isUndocked;
    private float _scaleDockTweenTime = 0.5f;
    /// <summary>
    /// Undock and Dock record when they last started, so a Dock that begins while the undock scale
    /// tween is still running keeps Undock from marking the item undocked afterwards.
    /// </summary>
    private float _undockTime = -1.0f;
    private float _dockTime = -1.0f;

    public virtual IEnumerator OnShow()
    {
        Debug.Log("virtual on shows..");
        ToggleRenderers(true);
        yield return null;
    }

    public virtual IEnumerator OnHide()
    {
        Debug.Log("virtual on hide..");
        ToggleRenderers(false);
        yield return null;
    }

    private void ToggleRenderers(bool toggle)
    {
        for (var i = 0; i < _renderersToHide.Length; i++)
        {
            _renderersToHide[i].enabled = toggle;
        }
    }

    public IEnumerator Undock()
    {
        if (_isDraggable)
        {
            _undockTime = Time.time;
            yield return StartCoroutine(TweenUtility.TweenLocalScale(transform, _scaleDockTween.min, _scaleDockTween.max, _dockScaleTime, _scaleDockTween.fromTween));
            if (_undockTime > _dockTime)
            {
                _scaleDockTweenTime = 0.5f;
                _isUndocked = true;
            }
        }
    }

    public void Update()
    {
        if (_isDraggable)
        {
            // The phase wraps from 1 back to 0 every second and drives the pulsing drag scale
            // while undocked.
            _scaleDockTweenTime = (_scaleDockTweenTime + Time.deltaTime).Wrap(0, 1.0f);

            if (_isUndocked)
            {
                transform.TweenLocalScale(_scaleDragTween.min, _scaleDragTween.max, _scaleDockTweenTime,
                    _scaleDragTween.fromTween);
            }
        }
        // Moves at most _moveSpeed*deltaTime per frame and lands exactly on the target when it is
        // closer; at 1200 and 60 frames per second that is 20 units per frame.
        if(localPosition != desiredPosition)
        {
            Vector3 difference = desiredPosition - localPosition;
            float sqrDistance = difference.sqrMagnitude;
	    
            float distanceMagnitude = _moveSpeed*Time.deltaTime;
            Vector3 positionDisplacement = difference;
            if(distanceMagnitude*distanceMagnitude < sqrDistance)
            {
                positionDisplacement = difference / Mathf.Sqrt(sqrDistance) * distanceMagnitude;
            }
            
            transform.localPosition += positionDisplacement;
        }
    }

    public IEnumerator Dock()
    {
        if (_isDraggable)
        {
            _dockTime = Time.time;
            // Clearing the flag first stops Update's pulsing before the scale tweens from its
            // current value back to min.
            _isUndocked = false;
            yield return StartCoroutine(TweenUtility.TweenLocalScale(transform, transform.localScale, _scaleDockTween.min, _dockScaleTime, _scaleDockTween.toTween));
        }
    }
    
    public int layer { get; set; }
}
