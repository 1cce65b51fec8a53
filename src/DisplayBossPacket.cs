/*
 * Pairs a player id with the card id of the boss to show for that player.
 */
using UnityEngine;


public class DisplayBossPacket : SerializablePacket
{
    public int playerId;
    public int bossCardId;

    public DisplayBossPacket(int playerId,int bossCardId)
    {
        this.playerId = playerId;
        this.bossCardId = bossCardId;
    }
}
