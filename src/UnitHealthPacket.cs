/*
 * Sets the health of the unit found at unitPosition; the JSON key is unitPosition, not position as
 * in the other unit packets.
 */
using UnityEngine;

public class UnitHealthPacket : SerializablePacket
{

    public Vector2 unitPosition;
    public int health;

    public UnitHealthPacket(Vector2 unitPosition, int health)
    {
        this.unitPosition = unitPosition;
        this.health = health;
    }
}
