/// <summary>
/// Carries an end state code and, when given, the winning players as one string.
/// </summary>
public class EndGamePacket : SerializablePacket
{
    public int endState;
    public string winningPlayers;


    /// <summary>
    /// This form leaves winningPlayers null, for endings given without winners.
    /// </summary>
    public EndGamePacket(int endState)
    {
        this.endState = endState;
    }

    public EndGamePacket(int endState, string winningPlayers)
    {
        this.endState = endState;
        this.winningPlayers = winningPlayers;
    }
}
