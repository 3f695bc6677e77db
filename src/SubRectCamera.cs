/*
 * Restricts the attached Camera to a sub-rectangle placed relative to the nearest parent
 * ScreenAnchor, with its extent set by width, height and the two offsets. Awake caches the
 * SpriteCamera instance and the anchor. A preset change stores the new size and recomputes, and in
 * play mode the real screen size is used instead. UpdateProjection takes the anchor's position in
 * the sprite camera's local space, shifts it from a centered origin to a bottom-left origin, and
 * divides by the virtual size to get a normalized viewport rect.
 */
using UnityEngine;
using ValneZo;

[RequireComponent(typeof(Camera))]
public class SubRectCamera : MonoBehaviour, IGameViewChanged
{
	SpriteCamera 	_spriteCam;
	ScreenAnchor	_parentAnchor;

	Vector2			_size;
	
	
	/// <summary>
	/// With the defaults, the offsets are minus half of width and height, so the 600 by 400 rect is
	/// centered on the anchor's position.
	/// </summary>
	public int width	= 600;
	public int height	= 400;
	public int xOffset	= -300;
	public int yOffset	= -200;

	void Awake()
	{
		_spriteCam = SpriteCamera.Instance;
		_parentAnchor = this.GetComponentInParents<ScreenAnchor>();
	}


	public void OnGameViewPresetChanged( Vector2 size )
	{
		_size = size;
		UpdateProjection();
	}
	
	protected void OnGameViewPresetCallbackComplete ()
	{
		camera.hideFlags = HideFlags.HideAndDontSave;
		UpdateProjection();
		camera.hideFlags = HideFlags.None;
	}
	
	
	void UpdateProjection()
	{
		// In play mode the current Screen size is used. Otherwise the size stored by the last
		// preset change is used.
		Vector2 size = new Vector2(Application.isPlaying ? Screen.width : this._size.x, Application.isPlaying ? Screen.height : this._size.y);
		UpdateProjection(PlayerInfo.ScreenToVirtual(size));
	}
	
	public void UpdateProjection(Vector2 size)
	{
		// Falls back to fresh lookups when Awake has not cached the camera or the anchor.
		SpriteCamera scam = _spriteCam;
		ScreenAnchor anchor = _parentAnchor;
		if(scam == null)
			scam = SpriteCamera.Instance;
		
		if(anchor == null)
			anchor = this.GetComponentInParents<ScreenAnchor>();
		
		int w = width;
		int h = height;
		int xoffset = xOffset;
		int yoffset = yOffset;
		
		// Integer division truncates toward zero, so 601 becomes 300 and -301 becomes -150.
		if(scam.isLowResolution)
		{
			w /= 2;
			h /= 2;
			xoffset /= 2;
			yoffset /= 2;
		}
		
		float sl = transform.localPosition.sqrMagnitude;
		// A non-zero local position is only logged, and the rect is still computed.
		if( sl > 0.00000001f)
			UnityEngine.Debug.LogError("SubRectCamera should always be placed in local 0,0,0!", gameObject);
		
		Vector3 pos = scam.transform.InverseTransformPoint(anchor.transform.position);

		// For example, with a virtual size of 1024 by 768, the anchor at local (0,0) and the
		// default fields, x = 0 + 512 - 300 = 212 and y = 384 - 200 = 184.
		float x = pos.x + size.x * 0.5f + xoffset;
		float y = pos.y + size.y * 0.5f + yoffset;
		
		camera.ResetProjectionMatrix();
		
		// Continuing the example gives a rect of about (0.207, 0.240, 0.586, 0.521).
		camera.rect = new Rect(x / size.x, y / size.y, (float)w / size.x, (float)h / size.y);
	}
}
