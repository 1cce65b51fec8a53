/*
 * Carries the Vector2 position of a platform click as its only field.
 */
using UnityEngine;

public class ClickedOnPlatformPacket : SerializablePacket
{
    public Vector2 position;


    public ClickedOnPlatformPacket(Vector2 position)
    {
        this.position = position;
    }


}
