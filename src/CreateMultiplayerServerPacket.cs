/*
 * Carries a server name, password and player limit; the field defaults of empty strings and 4 are
 * replaced by the constructor's arguments, and the JSON key is ServerName with a capital S.
 */
using UnityEngine;

public class CreateMultiplayerServerPacket : SerializablePacket
{
    public string ServerName = "";
    public string password = "";
    public int maxPlayers = 4;

    public CreateMultiplayerServerPacket(string serverName, string password, int maxPlayers)
    {
        this.ServerName = serverName;
        this.password = password;
        this.maxPlayers = maxPlayers;
    }
}
