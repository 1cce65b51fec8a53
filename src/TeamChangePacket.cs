/// <summary>
/// Moves the player with the given id to the given team, both as ints.
/// </summary>
public class TeamChangePacket : SerializablePacket
{
    public int playerId;
    public int team;

    public TeamChangePacket(int playerId, int team)
    {
        this.playerId = playerId;
        this.team = team;
    }
}
