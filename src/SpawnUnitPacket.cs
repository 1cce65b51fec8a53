/*
 * Describes a unit to create: its card id, its Vector2 position, its owning player and whether it
 * is the main unit.
 */
using UnityEngine;

public class SpawnUnitPacket : SerializablePacket
{

    public int cardId;
    public Vector2 position;
    public int owningPlayer;
    public bool isMainUnit;

    public SpawnUnitPacket(int cardId, Vector2 position, int owningPlayer, bool isMainUnit)
    {
        this.cardId = cardId;
        this.position = position;
        this.owningPlayer = owningPlayer;
        this.isMainUnit = isMainUnit;
    }
}
