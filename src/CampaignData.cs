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
    public Texture2D CampaignImage;
    public List<CampaignWorld> campaignWorlds = new List<CampaignWorld>();
    public List<CampaignMap> campaignMaps = new List<CampaignMap>();

    public CampaignData(string name)
    {
        CampaignName = name;
    }

    public static CampaignData FromJSON(string json)
    {
        return null;
    }

    public string GetJSON(bool pretty)
    {
        return null;
    }
}
