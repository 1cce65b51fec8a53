/// <summary>
/// Carries one isHost flag as a bool.
/// </summary>
public class UpdateHostPacket : SerializablePacket
{
    public bool isHost;

    public UpdateHostPacket(bool isHost)
    {
        this.isHost = isHost;
    }
}
