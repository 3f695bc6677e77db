using UnityEngine;
using ValneZo;

/// <summary>
/// A picture loaded from a URL (a player's profile picture) and shown on this object's quad.
/// </summary>
public class RemoteImage : MonoBehaviour
{
	[SerializeField]
	private TextureImageComponent _image = new TextureImageComponent();

	private AsyncAssetLoader _loader;

	/// <summary>
	/// The picture asked for last.
	/// </summary>
	public string url { get { return _loader != null ? _loader.URL : null; } }

	private void Awake()
	{
		if (_image.transform == null)
			_image.transform = transform;
		if (_image.meshRenderer == null)
			_image.meshRenderer = GetComponent<MeshRenderer>();
		if (_image.meshFilter == null)
			_image.meshFilter = GetComponent<MeshFilter>();
	}

	/// <summary>
	/// Starts loading; a later call replaces an earlier one still loading.
	/// </summary>
	public void LoadImage(string __url)
	{
		AsyncAssetLoader loader = AssetDownloader.LoadTexture2D(this, __url);
		_loader = loader;
		loader.onDone = OnLoaded;
	}

	private void OnLoaded(AsyncAssetLoader __loader)
	{
		if (__loader != _loader)
			return;

		Texture2D texture = __loader.GetAsset<Texture2D>();
		if (__loader.isError || texture == null)
		{
			Debug.LogWarning("RemoteImage: no picture from " + __loader.URL);
			return;
		}

		_image.UpdateTexture(texture);
	}

	private void OnDestroy()
	{
		_image.OnDestroy();
	}
}
