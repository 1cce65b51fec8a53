/// <summary>
/// Carries one player's id, steam_id, username, team, playernum and userlevel: the fields of
/// ClientListPacket.Client except isReady, under the same JSON names.
/// </summary>
public class PlayerJoinedPacket : SerializablePacket
{
    public int id;
    public long steam_id;
    public string username;
    public int team;
    public int playernum;
    public int userlevel;

    public PlayerJoinedPacket(int id, long steam_id, string username, int team, int playernum, int userlevel)
    {
        this.id = id;
        this.steam_id = steam_id;
        this.username = username;
        this.team = team;
        this.playernum = playernum;
        this.userlevel = userlevel;
    }
}
