/*
 * Carries a Vector2 position and a float angle for an attack effect.
 */
using UnityEngine;

public class PlayAttackEffectPacket : SerializablePacket
{
    public Vector2 position;
    public float angle;

    public PlayAttackEffectPacket(Vector2 position, float angle)
    {
        this.position = position;
        this.angle = angle;
    }
}
