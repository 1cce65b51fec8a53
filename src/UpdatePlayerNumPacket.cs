/// <summary>
/// Maps the player with a given id to a player number, sent as two ints.
/// </summary>
public class UpdatePlayerNumPacket : SerializablePacket
{

    public int playerId;
    public int playerNum;

    public UpdatePlayerNumPacket(int playerId, int playerNum)
    {
        this.playerId = playerId;
        this.playerNum = playerNum;
    }
}
