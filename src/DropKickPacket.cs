/// <summary>
/// Carries one player id, under the JSON key player_id.
/// </summary>
public class DropKickPacket : SerializablePacket
{
    public int player_id;

    public DropKickPacket(int player_id)
    {
        this.player_id = player_id;
    }
}
