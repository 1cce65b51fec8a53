using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A campaign world's ground: one vertex per height map pixel, one world unit apart, centred on
/// the object as the editor's LowPolyEditor is, coloured from the painted texture.
/// </summary>
public class LowPolyTerrain : MonoBehaviour
{
    public Texture2D heightMap;
    public Texture2D paintedTexture;
    const float maxHeight = 5f;

    public void setPaintedTexture(Texture2D texture)
    {
        paintedTexture = texture;
    }

    public void CreateVisualMesh()
    {
        int w = heightMap.width, h = heightMap.height;
        Color[] heights = heightMap.GetPixels(), paint = paintedTexture.GetPixels();
        Vector3[] vertices = new Vector3[w * h];
        Color[] colors = new Color[w * h];
        List<int> triangles = new List<int>();
        for (int z = 0; z < h; z++)
            for (int x = 0; x < w; x++)
            {
                int i = z * w + x;
                vertices[i] = new Vector3(x - w / 2, heights[i].r * maxHeight, z - h / 2);
                // The painted texture may have another size than the height map.
                colors[i] = paint[z * paintedTexture.height / h * paintedTexture.width + x * paintedTexture.width / w];
                if (x > 0 && z > 0)
                    triangles.AddRange(new int[] { i - w - 1, i - 1, i, i - w - 1, i, i - w });
            }
        GetComponent<MeshFilter>().mesh = new Mesh { vertices = vertices, colors = colors, triangles = triangles.ToArray() };
    }
}
