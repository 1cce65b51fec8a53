using UnityEngine;

/// <summary>
/// Editable terrain of the map editor, built from a height map and a colour map.
/// </summary>
public class LowPolyEditor : MonoBehaviour
{
    public Texture2D heightmap;
    public Texture2D colormap;
    public int width;
    public int length;
    public Color forcedColor = Color.white;
    public bool useForcedColor;

    public void GenerateTerrain()
    {
    }

    public void RemoveMarker()
    {
    }

    public void setToolSize(int size)
    {
    }

    public void setToolStrength(float strength)
    {
    }

    public void setMaxHeight(int maxHeight)
    {
    }
}
