/*
 * Reports a triggered trap by player number, card id and Vector2 position, in the same field
 * layout that UsedCardPacket uses.
 */
using UnityEngine;

public class TrapActivatedPacket : SerializablePacket
{
    public int playerNum;
    public int cardId;
    public Vector2 position;

    public TrapActivatedPacket(int playerNum, int cardId, Vector2 position)
    {
        this.playerNum = playerNum;
        this.cardId = cardId;
        this.position = position;
    }


}
