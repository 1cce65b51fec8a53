using System;
using UnityEngine;

/// <summary>
/// Editable terrain of the map editor, built from a height map (red channel, 0 to 1) and a colour
/// map of width x length pixels, one per cell, centred on the object. While enabled, holding the
/// left mouse raises the ground under the brush and the right mouse lowers it.
/// </summary>
public class LowPolyEditor : MonoBehaviour
{
    public Texture2D heightmap;
    public Texture2D colormap;
    public int width;
    public int length;
    public Color forcedColor = Color.white;
    public bool useForcedColor;
    public Transform marker;
    // Brush radius in cells, height change per second, and the highest height in map levels (0-255).
    public int toolSize = 1;
    public float toolStrength = 1;
    public int maxHeight = 255;

    public void GenerateTerrain()
    {
        if (heightmap == null || heightmap.width != width || heightmap.height != length)
            heightmap = Filled(new Color(0, 0, 0));
        if (colormap == null || colormap.width != width || colormap.height != length)
            colormap = Filled(Color.white);
        // The top stays below the editor's platforms, so the map tool's rays still reach them.
        BoxCollider box = GetComponent<BoxCollider>();
        box.size = new Vector3(width, 1, length);
        box.center = new Vector3(0, -0.5f, 0);
    }

    Texture2D Filled(Color color)
    {
        Texture2D texture = new Texture2D(width, length);
        Color32[] pixels = new Color32[width * length];
        Array.Fill(pixels, (Color32)color);
        texture.SetPixels32(pixels);
        texture.Apply();
        return texture;
    }

    void Update()
    {
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
        {
            RemoveMarker();
            return;
        }
        marker.gameObject.SetActive(true);
        marker.position = hit.point;

        bool raise = Input.GetMouseButton(0);
        if ((!raise && !Input.GetMouseButton(1)) || TouchHelper.isOverMenuItem)
            return;
        int cx = Mathf.RoundToInt(hit.point.x - transform.position.x) + width / 2;
        int cz = Mathf.RoundToInt(hit.point.z - transform.position.z) + length / 2;
        Color32[] heights = heightmap.GetPixels32(), colors = colormap.GetPixels32();
        float step = toolStrength * Time.deltaTime;
        for (int x = Math.Max(0, cx - toolSize + 1); x < Math.Min(width, cx + toolSize); x++)
            for (int z = Math.Max(0, cz - toolSize + 1); z < Math.Min(length, cz + toolSize); z++)
            {
                if ((x - cx) * (x - cx) + (z - cz) * (z - cz) >= toolSize * toolSize)
                    continue;
                int i = z * width + x;
                float h = heights[i].r / 255f;
                // Raising stops at the max height but never pulls higher ground down to it.
                h = raise ? Mathf.Max(h, Mathf.Min(h + step, maxHeight / 255f)) : Mathf.Max(0, h - step);
                heights[i] = new Color(h, h, h);
                if (useForcedColor)
                    colors[i] = forcedColor;
            }
        heightmap.SetPixels32(heights);
        heightmap.Apply();
        colormap.SetPixels32(colors);
        colormap.Apply();
    }

    public void RemoveMarker()
    {
        marker.gameObject.SetActive(false);
    }

    public void setToolSize(int size)
    {
        toolSize = size;
    }

    public void setToolStrength(float strength)
    {
        toolStrength = strength;
    }

    public void setMaxHeight(int maxHeight)
    {
        this.maxHeight = maxHeight;
    }
}
