/// <summary>
/// Carries whose turn it is in playerTurn, together with a playerNum, as two ints.
/// </summary>
public class SetPlayerTurnPacket : SerializablePacket
{
    public int playerTurn;
    public int playerNum;

    public SetPlayerTurnPacket(int playerTurn, int playerNum)
    {
        this.playerTurn = playerTurn;
        this.playerNum = playerNum;
    }
}
