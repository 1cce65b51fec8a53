/*
 * Gives this object's renderer the sorting layer and order of its parent's renderer once at start,
 * so both draw at the same depth.
 */
using TMPro;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    private void Start()
    {
        Renderer pRenderer = transform.parent.GetComponent<Renderer>();
        Renderer myRenderer = GetComponent<Renderer>();
        myRenderer.sortingLayerID = pRenderer.sortingLayerID;
        myRenderer.sortingOrder = pRenderer.sortingOrder;
    }
}
