using UnityEngine;
using ValneZo;

/// <summary>
/// A picture loaded from a URL (a player's profile picture) and shown on this object's quad.
/// </summary>
public class RemoteImage : MonoBehaviour
{
	[SerializeField]
	private TextureImageComponent _image = new TextureImageComponent();

	private void Awake()
	{
		_image.transform = transform;
		_image.meshRenderer = GetComponent<MeshRenderer>();
		_image.meshFilter = GetComponent<MeshFilter>();
	}

	public void LoadImage(string __url)
	{
		AssetDownloader.LoadTexture2D(this, __url).onDone = OnLoaded;
	}

	private void OnLoaded(AsyncAssetLoader __loader)
	{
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
