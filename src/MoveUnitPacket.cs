/*
 * Carries a move as a start and a target Vector2 position, each written as x and y in JSON.
 */
using UnityEngine;

public class MoveUnitPacket : SerializablePacket
{
    public Vector2 fromPosition;
    public Vector2 toPosition;

    public MoveUnitPacket(Vector2 fromPosition, Vector2 toPosition)
    {
        this.fromPosition = fromPosition;
        this.toPosition = toPosition;
    }
}
