/*
 * Names an unlock by a pack id and a card id, two ints sent together in one packet.
 */
using UnityEngine;

public class ShowUnlockPacket : SerializablePacket
{
    public int unlockedPackId;
    public int unlockedCardId;

    public ShowUnlockPacket(int unlockedPackId, int unlockedCardId)
    {
        this.unlockedPackId = unlockedPackId;
        this.unlockedCardId = unlockedCardId;
    }
}
