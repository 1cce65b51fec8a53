/*
 * Names a unit only by its Vector2 position, the single field sent.
 */
using UnityEngine;

public class KillUnitPacket : SerializablePacket
{
    public Vector2 position;

    public KillUnitPacket(Vector2 position)
    {
        this.position = position;
    }
}
