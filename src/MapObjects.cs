using System.Collections;
using UnityEngine;

/// <summary>
/// The decoration objects and skyboxes a map can use.
/// </summary>
public class MapObjects : MonoBehaviour
{
    public static MapObjects current;

    public Material[] skyboxes;
    public Color current_color = Color.white;

    void Awake()
    {
        current = this;
    }

    public IEnumerator SpawnObject(string objectName, Vector3 position, Vector3 rotation, Color color, Transform parent = null)
    {
        yield break;
    }
}
