using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The board of the loaded map: one Platform per saved cell, keyed by its position, and each
/// player's base as a PlayerStart.
/// </summary>
public class MapManager : MonoBehaviour
{
    public static MapManager current;

    public Color[] team_colors;
    public Material dirtMaterial;
    public Material wireMaterial;
    public GameObject platformPrefab;
    public Dictionary<Vector2, Platform> map_layout = new Dictionary<Vector2, Platform>();
    // By player number; null where the map has no base for that player.
    public PlayerStart[] playerStarts = new PlayerStart[4];

    void Awake()
    {
        current = this;
    }

    /// <summary>
    /// mapData is a map as the map editor saves it; the empty text is the default map.
    /// </summary>
    public IEnumerator loadMap(string mapData)
    {
        if (mapData.Length == 0)
            mapData = File.ReadAllText("data/maps/default.map");
        JSONObject platforms = new JSONObject(mapData).GetField("platforms");

        foreach (Transform child in transform)
            Destroy(child.gameObject);
        map_layout.Clear();
        var bases = new List<Platform>[4];
        var fields = new List<Platform>[4];
        var kings = new Platform[4];
        for (int i = 0; i < 4; i++)
        {
            bases[i] = new List<Platform>();
            fields[i] = new List<Platform>();
        }

        foreach (string key in platforms.keys)
        {
            string[] xz = key.Split(',');
            platforms.GetField(out string value, key, "UB");
            string[] parts = value.Split('\t');
            string state = parts[0];
            if (xz.Length != 2 || state == "UB")
                continue;
            Platform platform = Instantiate(platformPrefab, transform).GetComponent<Platform>();
            platform.name = "Platform " + key;
            platform.transform.localPosition = new Vector3(int.Parse(xz[0]), 0, int.Parse(xz[1]));
            map_layout[platform.position] = platform;

            // PnA and PnB belong to player n, Cn is a capture point owned by player n.
            int player = state.Length >= 2 && char.IsDigit(state[1]) ? state[1] - '1' : -1;
            if (state.StartsWith("C"))
            {
                platform.isBuilt = true;
                platform.captured_by_player = player;
            }
            else if (state == "D")
                platform.useable = false;
            else if (state.EndsWith("B") && player >= 0)
            {
                platform.isBuilt = platform.player_base = true;
                bases[player].Add(platform);
                if (parts.Length > 1 && parts[1] == "1")
                    kings[player] = platform;
            }
            else if (state.EndsWith("A"))
                fields[player].Add(platform);

            if (platform.useable && !platform.isBuilt)
                platform.hide();
            else
                platform.show();
        }

        for (int i = 0; i < 4; i++)
        {
            playerStarts[i] = null;
            if (bases[i].Count == 0)
                continue;
            PlayerStart start = new GameObject("Player " + (i + 1) + " Start").AddComponent<PlayerStart>();
            start.transform.SetParent(transform);
            start.kingPlatform = kings[i];
            start.playerPlatforms = bases[i].ToArray();
            start.additionalPlatforms = fields[i].ToArray();
            playerStarts[i] = start;
        }
        MapController.current.generateMap();
        yield break;
    }
}
