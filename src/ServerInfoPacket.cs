/// <summary>
/// Carries a server address string and a port; no format or range is checked.
/// </summary>
public class ServerInfoPacket : SerializablePacket
{
    public string ip = "";
    public int port;

    public ServerInfoPacket(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
    }
}
