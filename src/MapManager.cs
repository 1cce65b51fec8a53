using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    public static MapManager current;

    public Color[] team_colors;
    public Material dirtMaterial;
    public Material wireMaterial;
    public Dictionary<Vector2, Platform> map_layout = new Dictionary<Vector2, Platform>();

    void Awake()
    {
        current = this;
    }

    public IEnumerator loadMap(string mapData)
    {
        yield break;
    }
}
