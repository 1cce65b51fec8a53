// Stand-in for the engine's detail object prefab files: plain objects that maps and campaign worlds place by name.
using System.Collections.Generic;
using UnityEngine;

public static class DetailPrefabs
{
    public static List<GameObject> Make()
    {
        var prefabs = new List<GameObject>();
        foreach (var (name, height) in new[] { ("Tree", 2f), ("Rock", 0.5f), ("House", 1.5f) })
        {
            var g = Kit.Prefab(name);
            g.AddComponent<MapObject>();
            g.AddComponent<MeshRenderer>().sharedMaterial = Kit.Material(name, Color.white);
            var box = g.AddComponent<BoxCollider>();
            box.size = new Vector3(1, height, 1);
            box.center = new Vector3(0, height / 2, 0);
            prefabs.Add(g);
        }
        return prefabs;
    }
}
