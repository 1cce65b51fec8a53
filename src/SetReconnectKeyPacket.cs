/// <summary>
/// Carries a reconnect key string, stored as given.
/// </summary>
public class SetReconnectKeyPacket : SerializablePacket
{
    public string reconnectKey;

    public SetReconnectKeyPacket(string reconnectKey)
    {
        this.reconnectKey = reconnectKey;
    }

}
