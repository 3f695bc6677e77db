/*
 * On Start, sets the render queue on this renderer's material, or on every renderer here and below
 * when alsoRunOnChildren is set.
 */
using UnityEngine;


public class RenderQueue : MonoBehaviour
{
    public int renderQueue;
    
    public bool alsoRunOnChildren;

    private void Start()
    {
        if ( alsoRunOnChildren )
        {
            foreach ( Renderer r in transform.GetComponentsInChildren( typeof( Renderer ) ) )
            {
                r.material.renderQueue = renderQueue;
            }
        }
        else
        {
            renderer.material.renderQueue = renderQueue;
        }
    }
}
