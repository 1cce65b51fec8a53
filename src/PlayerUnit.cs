using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A unit on the board; unit_id is the id of its card, whose values it carries in its own copy.
/// </summary>
public class PlayerUnit : MonoBehaviour
{
    public int unit_id;
    public int owning_player;
    public bool mainUnit;
    public int health;
    // Turns until the unit may move again; 0 is now. A change refreshes the moveable marks.
    public byte canMoveIn { get { return _canMoveIn; } set { _canMoveIn = value; MapController.current.generateMap(); } }
    byte _canMoveIn;
    public List<Vector2> already_attacked = new List<Vector2>();

    Card card;

    public static void createUnit(int cardId, Platform platform, int owningPlayer, bool isMainUnit)
    {
        PlayerUnit unit = Instantiate(Objects.current.unitObject, platform.transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity).GetComponent<PlayerUnit>();
        unit.unit_id = cardId;
        unit.owning_player = owningPlayer;
        unit.mainUnit = isMainUnit;
        unit.health = unit.getUnitCard().defense;
        unit.name = unit.getUnitCard().CardName;
        unit.updateImage();
        unit.GetComponentInChildren<SpriteRenderer>().color = MapManager.current.team_colors[owningPlayer];
        if (isMainUnit)
            Instantiate(Objects.current.crownObject, unit.transform).GetComponent<BossLife>().setHealth(unit.health);
        unit.GetComponentInChildren<SummonParticle>().showSpawnEffect();
    }

    public static PlayerUnit getByPos(Vector2 position)
    {
        foreach (PlayerUnit unit in FindObjectsOfType<PlayerUnit>())
            if (unit.position == position)
                return unit;
        return null;
    }

    public Vector2 position
    {
        get { return new Vector2(transform.position.x, transform.position.z); }
    }

    public Card getUnitCard()
    {
        if (card == null)
        {
            card = new Card();
            foreach (FieldInfo field in typeof(Card).GetFields())
                field.SetValue(card, field.GetValue(CardManager.current.all_cards[unit_id]));
        }
        return card;
    }

    /// <summary>
    /// value_name is the name of a card value, e.g. "attack".
    /// </summary>
    public void overrideValue(string value_name, int value)
    {
        FieldInfo field = typeof(Card).GetField(value_name);
        field.SetValue(getUnitCard(), System.Convert.ChangeType(value, field.FieldType));
    }

    public void updateHealth(int health)
    {
        int change = health - this.health;
        this.health = health;
        DamageNumber.ShowDamageNumber(position, change);
    }

    /// <summary>
    /// Shows the card's image unless an image was set already, standing on the ground.
    /// </summary>
    public void updateImage()
    {
        SpriteRenderer image = GetComponentInChildren<SpriteRenderer>();
        if (image.sprite == null)
            image.sprite = getUnitCard().MonsterImage;
        image.transform.localPosition = new Vector3(0, image.sprite.texture.height / image.sprite.pixelsPerUnit / 2, 0);
    }

    public void movePlayer(Vector2 position)
    {
        transform.position = new Vector3(position.x, transform.position.y, position.y);
    }

    /// <summary>
    /// A click on one of the local player's units shows its values, and its markers on the local
    /// player's turn: in the attack phase, or in a plan phase when it may move.
    /// </summary>
    void OnMouseOver()
    {
        if (!TouchHelper.isNormalClick || TouchHelper.isOverMenuItem || owning_player != ClientController.current.player_num)
            return;
        MonsterInfo.current.followObject = transform;
        MonsterInfo.setInfo(this, owning_player);
        AngleCircle.removeMovementMarkers();
        Phases phase = GameMenuController.current.currentPlayerPhase;
        bool planning = phase == Phases.PLAN_PHASE_1 || phase == Phases.PLAN_PHASE_2;
        if (ClientController.isMyTurn && (phase == Phases.ATTACK_PHASE || (planning && canMoveIn == 0)))
            GetComponentInChildren<AngleCircle>().showMarkers(phase == Phases.ATTACK_PHASE);
    }
}
