/*
 * A marker component that holds a reference to the GameObject of a stretchable element.
 */
using UnityEngine;

public class StretchableCorner : MonoBehaviour
{
    public GameObject stretchable;
}
