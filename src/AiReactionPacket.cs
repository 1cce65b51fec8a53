/// <summary>
/// Pairs a player id with a message key in one packet for transfer.
/// </summary>
public class AiReactionPacket : SerializablePacket
{
    public int playerId;
    public string messageKey;
    public AiReactionPacket(int playerId, string messageKey)
    {
        this.playerId = playerId;
        this.messageKey = messageKey;
    }
}
