using UnityEngine;

public class LowPolyTerrain : MonoBehaviour
{
    public Texture2D heightMap;

    public void setPaintedTexture(Texture2D texture)
    {
    }

    public void CreateVisualMesh()
    {
    }
}
