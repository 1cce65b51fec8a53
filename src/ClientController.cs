using System.Collections.Generic;
using UnityEngine;

public class ClientController : MonoBehaviour
{
    public static ClientController current;

    public int player_id = -1;
    public int player_num = -1;
    public int myTeam;
    public bool isHost;
    public bool isSinglePlayer;
    public bool is_ready;

    public int build_credits;
    public int max_build_credits;
    public int gem_credits;
    public int max_gem_credits;
    public int summon_energy;
    public int summon_energy_max;

    public List<int> cards = new List<int>();
    public int _selected_card = -1;
    // -1 is none; a choice made here goes to the server.
    public int selected_card
    {
        get { return _selected_card; }
        set
        {
            NetworkController.current.gamesocket.Send(new SetSelectedCardPacket(value));
            _selected_card = value;
        }
    }

    public Vector2 unit_pos;

    /// <summary>
    /// True while the turn's player number is the local one.
    /// </summary>
    public static bool isMyTurn
    {
        get { return GameMenuController.current.currentPlayerNum == current.player_num; }
    }

    void Awake()
    {
        current = this;
    }

    /// <summary>
    /// The attack effect of that unit's card, turned by angle degrees; it removes itself.
    /// </summary>
    public void spawnAttackEffect(Vector3 position, int unit_id, float angle)
    {
        string name = CardManager.current.all_cards[unit_id].attackEffect;
        foreach (AttackEffect effect in CardManager.current.attackEffects)
            if (effect.effectName == name)
                Instantiate(effect.effectPrefab, position, Quaternion.Euler(0, angle, 0));
    }

    public void spawnDyingUnit(Vector3 position, Color color, int unit_id)
    {
        SpriteRenderer image = Instantiate(Objects.current.dyingUnitObject, position, Quaternion.identity).GetComponentInChildren<SpriteRenderer>();
        image.sprite = CardManager.current.all_cards[unit_id].MonsterImage;
        image.color = color;
    }
}
