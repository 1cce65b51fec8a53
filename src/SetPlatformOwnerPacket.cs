/*
 * Assigns the platform at a Vector2 position to the player given by owningPlayer.
 */
using UnityEngine;

public class SetPlatformOwnerPacket : SerializablePacket
{
    public Vector2 position;
    public int owningPlayer;

    public SetPlatformOwnerPacket(Vector2 position, int owningPlayer)
    {
        this.position = position;
        this.owningPlayer = owningPlayer;
    }

}
