/*
 * Packs a list of per-player records, each holding id, steam_id, username, team, player number,
 * level and ready flag.
 */
using System.Collections.Generic;
using System;

public class ClientListPacket : SerializablePacket
{
    
    /// <summary>
    /// [Serializable] lets JsonUtility write and read Client objects inside the clients list;
    /// without it the list entries would not appear in the JSON.
    /// </summary>
    [Serializable]
    public class Client
    {
        public int id;
        public long steam_id;
        public string username;
        public int team;
        public int playernum;
        public int userlevel;
        public bool isReady;

        /// <summary>
        /// Copies all seven values one to one; team, playernum and userlevel are plain ints with no
        /// range check here.
        /// </summary>
        public Client(int id, long steam_id, string username, int team, int playernum, int userlevel, bool isReady)
        {
            this.id = id;
            this.steam_id = steam_id;
            this.username = username;
            this.team = team;
            this.playernum = playernum;
            this.userlevel = userlevel;
            this.isReady = isReady;
        }
    }

    /// <summary>
    /// The whole lobby roster is sent at once.
    /// </summary>
    public List<Client> clients;
    /// <summary>
    /// Stores the caller's list itself, so changes made to that list before sending show up in the
    /// JSON.
    /// </summary>
    public ClientListPacket(List<Client> clients)
    {
        this.clients = clients;
    }
}
