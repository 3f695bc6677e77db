using UnityEngine;

/// <summary>
/// Keeps GUI layers (transforms under the SpriteCamera) apart in depth: layer i is placed at local z
/// -i * layerDistance, so a later layer is drawn in front of an earlier one.
/// </summary>
public class GUILayerManager : MonoBehaviour
{
	public Transform[] layers = new Transform[0];
	public float layerDistance = 10.0f;

	public void Refresh()
	{
		for(int i = 0; i < layers.Length; i++)
		{
			Vector3 position = layers[i].localPosition;
			position.z = -i * layerDistance;
			layers[i].localPosition = position;
		}
	}
}
