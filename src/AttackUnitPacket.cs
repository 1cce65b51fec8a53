/*
 * Carries an attack as two Vector2 positions, where it starts and where it aims, each written as x
 * and y in JSON.
 */
using UnityEngine;

public class AttackUnitPacket : SerializablePacket
{
    public Vector2 fromPosition;
    public Vector2 toPosition;

    public AttackUnitPacket(Vector2 fromPosition, Vector2 toPosition)
    {
        this.fromPosition = fromPosition;
        this.toPosition = toPosition;
    }
}
