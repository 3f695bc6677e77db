/*
 * On Start, adds renderQueueOffset to the current render queue of this renderer's material, or of
 * every renderer here and below when alsoRunOnChildren is set.
 */
using UnityEngine;


public class RenderQueueOffset : MonoBehaviour
{
    public int renderQueueOffset;

    public bool alsoRunOnChildren;

    private void Start()
    {
        if ( alsoRunOnChildren )
        {
            foreach ( Renderer r in transform.GetComponentsInChildren( typeof( Renderer ) ) )
            {
                r.material.renderQueue += renderQueueOffset;
            }
        }
        else
        {
            renderer.material.renderQueue += renderQueueOffset;
        }
    }
}
