/// <summary>
/// Sets one player's ready flag and names that player by id.
/// </summary>
public class SetReadyStatusPacket : SerializablePacket
{
    public int playerId;
    public bool isReady;

    public SetReadyStatusPacket(int playerId, bool isReady)
    {
        this.playerId = playerId;
        this.isReady = isReady;
    }
}
