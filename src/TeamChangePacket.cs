public class TeamChangePacket : SerializablePacket
{
    public int playerId;
    public int team;

    /// <summary>
    /// The argument palyerId is stored under the JSON field playerId.
    /// </summary>
    public TeamChangePacket(int palyerId, int team)
    {
        this.playerId = palyerId;
        this.team = team;
    }
}
