using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit on the board; unit_id is the id of its card.
/// </summary>
public class PlayerUnit : MonoBehaviour
{
    public int unit_id;
    public int owning_player;
    public bool mainUnit;
    public int health;
    // Direction bit mask the unit may move in.
    public byte canMoveIn;
    public List<Vector2> already_attacked = new List<Vector2>();

    public static void createUnit(int cardId, Platform platform, int owningPlayer, bool isMainUnit)
    {
    }

    public static PlayerUnit getByPos(Vector2 position)
    {
        return null;
    }

    public Card getUnitCard()
    {
        return null;
    }

    public void updateHealth(int health)
    {
    }

    public void updateImage()
    {
    }

    public void movePlayer(Vector2 position)
    {
    }

    public void overrideValue(string value_name, int value)
    {
    }
}
