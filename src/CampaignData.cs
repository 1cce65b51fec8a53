/*
 * Holds a campaign's worlds, level points, decorations and map list, and converts it to and from
 * JSON text. GetJSON copies the data into the private Form and WorldForm shapes, turning each
 * texture into base64 PNG text. FromJSON reverses this, decoding each string back into a texture.
 * The point, detail and map lists pass between the two shapes by reference rather than being
 * copied element by element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A campaign: its worlds with level points and decoration, and the maps its levels use.
/// </summary>
[Serializable]
public class CampaignData
{
    [Serializable]
    public class CampaignMap
    {
        public string name;
        public string map;

        public CampaignMap(string name, string map)
        {
            this.name = name;
            this.map = map;
        }
    }

    [Serializable]
    public class CampaignPoint
    {
        public Vector3 position;
        public string level;
        public int monster;
        public int intelligence;
        public string map;
        public string deck;

        public CampaignPoint(Vector3 position, string level, int monster, int intelligence, string map, string deck)
        {
            this.position = position;
            this.level = level;
            this.monster = monster;
            this.intelligence = intelligence;
            this.map = map;
            this.deck = deck;
        }
    }

    [Serializable]
    public class DetailObject
    {
        public string objectName;
        public Vector3 position;
        public Vector3 rotation;
        public Color color;

        public DetailObject(string objectName, Vector3 position, Vector3 rotation, Color color)
        {
            this.objectName = objectName;
            this.position = position;
            this.rotation = rotation;
            this.color = color;
        }
    }

    [Serializable]
    public class CampaignWorld
    {
        public string WorldName = "";
        public Texture2D heightMap;
        public Texture2D colorMap;
        public Vector3 nextButtonPos;
        public Vector3 previousButtonPos;
        public List<CampaignPoint> campaignPoints = new List<CampaignPoint>();
        public List<DetailObject> detailObjects = new List<DetailObject>();
    }

    public string CampaignName;
    /// <summary>
    /// Starts as a 1x1 texture, so GetJSON can write a new campaign before an image is chosen.
    /// </summary>
    public Texture2D CampaignImage = new Texture2D(1, 1);
    public List<CampaignWorld> campaignWorlds = new List<CampaignWorld>();
    public List<CampaignMap> campaignMaps = new List<CampaignMap>();

    public CampaignData(string name)
    {
        CampaignName = name;
    }

    // The file's form: textures as base64 PNG.
    [Serializable]
    class Form
    {
        public string CampaignName;
        public string CampaignImage;
        public List<WorldForm> worlds;
        public List<CampaignMap> campaignMaps;
    }

    /// <summary>
    /// Mirrors CampaignWorld field for field, except that heightMap and colorMap hold base64 PNG
    /// text instead of textures.
    /// </summary>
    [Serializable]
    class WorldForm
    {
        public string WorldName;
        public string heightMap;
        public string colorMap;
        public Vector3 nextButtonPos;
        public Vector3 previousButtonPos;
        public List<CampaignPoint> campaignPoints;
        public List<DetailObject> detailObjects;
    }

    /// <summary>
    /// Parses the text into Form, then builds one CampaignWorld per WorldForm in file order. The
    /// campaign image and both world maps are decoded through FromPng. The maps list and each
    /// world's point and detail lists are the parsed lists themselves.
    /// </summary>
    public static CampaignData FromJSON(string json)
    {
        Form form = JsonUtility.FromJson<Form>(json);
        CampaignData data = new CampaignData(form.CampaignName) { CampaignImage = FromPng(form.CampaignImage), campaignMaps = form.campaignMaps };
        foreach (WorldForm w in form.worlds)
            data.campaignWorlds.Add(new CampaignWorld { WorldName = w.WorldName, heightMap = FromPng(w.heightMap), colorMap = FromPng(w.colorMap), nextButtonPos = w.nextButtonPos, previousButtonPos = w.previousButtonPos, campaignPoints = w.campaignPoints, detailObjects = w.detailObjects });
        return data;
    }

    public string GetJSON(bool pretty)
    {
        Form form = new Form { CampaignName = CampaignName, CampaignImage = Png(CampaignImage), worlds = new List<WorldForm>(), campaignMaps = campaignMaps };
        foreach (CampaignWorld w in campaignWorlds)
            form.worlds.Add(new WorldForm { WorldName = w.WorldName, heightMap = Png(w.heightMap), colorMap = Png(w.colorMap), nextButtonPos = w.nextButtonPos, previousButtonPos = w.previousButtonPos, campaignPoints = w.campaignPoints, detailObjects = w.detailObjects });
        // The JsonUtility output goes through JSONObject so that Print can render it compact or
        // indented, as pretty asks.
        return new JSONObject(JsonUtility.ToJson(form)).Print(pretty);
    }

    static Texture2D FromPng(string png)
    {
        // The 1x1 size is only a start: LoadImage resizes the texture to the decoded PNG's
        // dimensions.
        Texture2D texture = new Texture2D(1, 1);
        texture.LoadImage(Convert.FromBase64String(png));
        return texture;
    }

    static string Png(Texture2D texture)
    {
        // EncodeToPNG needs a readable texture, such as one built in code or one loaded by
        // FromPng.
        return Convert.ToBase64String(texture.EncodeToPNG());
    }
}
