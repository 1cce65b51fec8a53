/// <summary>
/// Carries a player count; the parameterless constructor leaves playerAmount at 0.
/// </summary>
public class StartGamePacket : SerializablePacket
{
    public int playerAmount;

    public StartGamePacket(int playerAmount)
    {
        this.playerAmount = playerAmount;
    }

    public StartGamePacket()
    {
    }
}
