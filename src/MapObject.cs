using UnityEngine;

/// <summary>
/// A detail object placed on a map, coloured through its material.
/// </summary>
public class MapObject : MonoBehaviour
{
    // The object the object tool is moving, if any.
    public static MapObject current_selected;

    public Color GetColor()
    {
        // The map tool fades objects; their colour is kept without that.
        Color c = GetComponent<MeshRenderer>().sharedMaterial.color;
        return new Color(c.r, c.g, c.b);
    }

    public void EndEditing()
    {
        GetComponent<BoxCollider>().enabled = true;
        current_selected = null;
    }
}
