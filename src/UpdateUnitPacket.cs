/*
 * Updates the unit at a Vector2 position with canMoveIn, a byte that holds 0 to 255.
 */
using UnityEngine;

public class UpdateUnitPacket : SerializablePacket
{

    public Vector2 position;
    public byte canMoveIn;

    public UpdateUnitPacket(Vector2 position, byte canMoveIn)
    {
        this.position = position;
        this.canMoveIn = canMoveIn;
    }
}
