/*
 * Shows a single info panel for a unit, floating above a followed object on screen. The first
 * instance becomes current. setInfo fills the panel's stats and team tint from a unit, and Update
 * moves the panel each frame, parking it far off screen when nothing is followed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterInfo : MonoBehaviour
{
    public Image panel;
    public Text attack;
    public Text defense;
    public Text attack_range;
    public Text movement_range;
    public Image movement_angle_image, attack_angle_image;

    public static MonsterInfo current;

    /// <summary>
    /// Set from outside; while it is null the panel is hidden by moving it off screen.
    /// </summary>
    public Transform followObject = null;

    private void Start()
    {
        // A second panel removes its own component and leaves current on the first one.
        if (current != null)
        {
            Destroy(this);
            return;
        }
        current = this;
    }

    private void Update()
    {
        if (followObject == null)
        {
            panel.GetComponent<RectTransform>().position = new Vector3(-10000, 0, -10000);
            return;
        }
        // Places the panel at the screen point one unit above the followed object.
        panel.GetComponent<RectTransform>().position = RectTransformUtility.WorldToScreenPoint(Camera.main, followObject.position + new Vector3(0, 1f, 0));
    }

    public static void setInfo (PlayerUnit pu, int player_num)
    {
        // Reads through current, so it works only after the first panel's Start has run.
        Card c = pu.getUnitCard();
        current.attack.text = c.attack.ToString();
        // Shows health over defense when health is below it, e.g. health 3 and defense 5 give
        // "3/5"; otherwise just the defense.
        current.defense.text = c.defense > pu.health ? pu.health + "/" + c.defense : c.defense.ToString();
        current.attack_range.text = c.attackRange.ToString();
        current.movement_range.text = c.movementRange.ToString();
        current.attack_angle_image.sprite = CardManager.current.imageFromDirection(c.attackAngles);
        current.movement_angle_image.sprite = CardManager.current.imageFromDirection(c.movementAngles);
        // The team color at half opacity tints the panel.
        current.panel.color = new Color(MapManager.current.team_colors[player_num].r, MapManager.current.team_colors[player_num].g, MapManager.current.team_colors[player_num].b, 0.5f);
    }
}
