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
    public int selected_card
    {
        get { return _selected_card; }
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

    public void spawnAttackEffect(Vector3 position, int unit_id, float angle)
    {
    }

    public void spawnDyingUnit(Vector3 position, Color color, int unit_id)
    {
    }
}
