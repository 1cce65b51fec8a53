/*
 * Frames a campaign world from above, shows the enemy of the level clicked on it and starts that
 * level. A level button's click calls selectLevel, which stores level_selected, moves the
 * connector mark and fills the enemy panel; play later reads level_selected. CalculateZoom sizes
 * the view from the terrain's height map.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The camera over a campaign world and the panel of the selected level's enemy, from which the
/// level is played.
/// </summary>
public class LevelSelectCamera : MonoBehaviour
{
    public static LevelSelectCamera current;

    public string level_selected = "";
    public Transform enemyPanel;
    public Text enemyName;
    public Image enemyImage;

    void Awake()
    {
        current = this;
    }

    public void selectLevel(LevelButton button)
    {
        level_selected = button.level;
        FindObjectOfType<ButtonConnector>().select(button.gameObject);
        Card enemy = CardManager.current.all_cards[button.display_card];
        enemyName.text = enemy.CardName;
        enemyImage.sprite = enemy.MonsterImage;
        enemyPanel.gameObject.SetActive(true);
    }

    public void closeEnemy()
    {
        enemyPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks straight down on the terrain's middle from the height at which all of it is in view.
    /// </summary>
    public void CalculateZoom()
    {
        Texture2D map = SingleplayerManager.current.terrain.heightMap;
        Vector3 size = new Vector3(map.width - 1, 0, map.height - 1);
        float aspect = (float)Screen.width / Screen.height;
        // Height at which the larger of width-over-aspect and depth fits the vertical view, e.g. a
        // 101x51 map at 16:9 with a 60 degree view: max(56.25, 50) / 2 / tan 30 ≈ 48.7.
        float height = Mathf.Max(size.x / aspect, size.z) / 2 / (float)System.Math.Tan(GetComponent<Camera>().fieldOfView * System.Math.PI / 360);
        // Terrain vertices start at -(width / 2), so for 101 pixels the middle is 50 - 50 = 0, and
        // for 100 it is 49.5 - 50 = -0.5.
        transform.position = SingleplayerManager.current.terrain.transform.position + size / 2 - new Vector3(map.width / 2, 0, map.height / 2) + Vector3.up * height;
        transform.rotation = Quaternion.Euler(90, 0, 0);
    }

    public void play()
    {
        SingleplayerManager manager = SingleplayerManager.current;
        // With no custom campaign path, only the level name is sent.
        if (manager.customCampaignPath.Length == 0)
        {
            NetworkController.current.PlaySingleplayer(level_selected);
            return;
        }
        CampaignData.CampaignPoint point = manager.campaignData.campaignWorlds[manager.currentWorld].campaignPoints.Find(p => p.level == level_selected);
        // A point without a map name sends empty map text.
        string map = point.map.Length > 0 ? manager.campaignData.campaignMaps.Find(m => m.name == point.map).map : "";
        NetworkController.current.PlayCustomSingleplayer(level_selected, point.deck, map, point.monster, point.intelligence);
    }
}
