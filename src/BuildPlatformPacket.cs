/*
 * Carries the single Vector2 position for a platform build message.
 */
using UnityEngine;

public class BuildPlatformPacket : SerializablePacket
{

    public Vector2 position;
    
    public BuildPlatformPacket(Vector2 vector)
    {
        this.position = vector;
    }
}
