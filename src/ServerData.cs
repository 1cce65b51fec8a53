/// <summary>
/// Holds one server listing: name, address, port, player count and whether a password is needed,
/// all set once in the constructor and read-only afterward.
/// </summary>
public class ServerData
{
    public string servername { get; }
    public string ip { get; }
    public int port { get; }

    public int player_amount { get; }

    public bool has_password { get; }

    public ServerData(string servername, string ip, int port, int player_amount, bool has_password)
    {
        this.servername = servername;
        this.ip = ip;
        this.port = port;
        this.player_amount = player_amount;
        this.has_password = has_password;
    }
}
