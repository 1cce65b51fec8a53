/// <summary>
/// Carries one new player id as an int.
/// </summary>
public class UpdatePlayerIdPacket : SerializablePacket
{
    public int playerId;

    public UpdatePlayerIdPacket(int playerId)
    {
        this.playerId = playerId;
    }
}
