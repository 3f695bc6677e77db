/*
 * Scrolls one material's texture offset by a fixed step on every physics step, starting from the
 * offset the material has when enabled.
 */
using UnityEngine;

public class ScrollUV : MonoBehaviour {
    [SerializeField] private Renderer _rendererToScroll;
    [SerializeField] private int _materialIndex;
    [SerializeField] private string _textureName = "_MainTex";
    [SerializeField] private Vector2 _scroll = new Vector2(1, 1);

    private Vector2 _currentScroll = Vector2.zero;

    public void OnEnable() {
        _currentScroll = _rendererToScroll.materials[_materialIndex].GetTextureOffset(_textureName);
    }

    public void FixedUpdate() {
        // The step is not scaled by time, so the speed follows the fixed timestep.
        _currentScroll += _scroll;
        _rendererToScroll.materials[_materialIndex].SetTextureOffset(_textureName, _currentScroll);
    }
}
