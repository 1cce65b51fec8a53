/*
 * Connects the game client to game servers and applies what those servers send. PlaySingleplayer,
 * PlayCustomSingleplayer and HostServer show the loading screen. On a worker thread they then ask
 * the master server for a "host:port" line and pass it back to the main thread through
 * UnityMainThreadDispatcher, which calls JoinServer. JoinServer does a one-line handshake and
 * loads the game scene when the reply is "ok". Incoming data then flows through a chain of async
 * zero-byte reads on the game socket. Each batch is decoded off the main thread and dispatched on
 * it by type name to the singleton controllers of the menu, map and units. The shared state is the
 * static current instance, gamesocket and the remembered ip and port that reconnecting needs.
 */
using System.Collections;
using System.Threading;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Globalization;
using TMPro;

/// <summary>
/// Persistent singleton that owns the one game-server connection. Its public entry points only
/// start coroutines, so they must be called from the main thread. Worker threads and async
/// callbacks get back to it through UnityMainThreadDispatcher.
/// </summary>
public class NetworkController : MonoBehaviour
{
    //Singleton

    public static NetworkController current;

    public string serverListUrl = "serverlist.example/mm/";
    public string masterServerIp = "127.0.0.1";
    /// <summary>
    /// The one port used for all three master-server requests: custom singleplayer, singleplayer
    /// and hosting.
    /// </summary>
    public int masterServerPort = 1306;

    /// <summary>
    /// The current game-server connection, or null when none is open. It is replaced by _JoinServer
    /// and ReconnectWithSessionKey. OnPacketReceive compares each read's socket against it, so that
    /// reads on a replaced socket stop re-arming.
    /// </summary>
    public TcpSocket gamesocket;
    /// <summary>
    /// When set, every received packet is logged through Packet.ToString before it is dispatched.
    /// </summary>
    public bool packetLogger = false;
    /// <summary>
    /// Read only in Awake, so changing it later has no effect on masterServerIp.
    /// </summary>
    public bool useLocal = false;
    /// <summary>
    /// Set only after a server answers "ok" and cleared by StopHost. ReconnectWithSessionKey does
    /// nothing while it is null.
    /// </summary>
    private string ip;
    /// <summary>
    /// Stored together with ip on a successful join, and reset to 0 by StopHost.
    /// </summary>
    private int port;

    /// <summary>
    /// Sent as the second tab-separated field of the reconnect line, after the reconnect key.
    /// </summary>
    private long last_packet = 0;

    /// <summary>
    /// The first instance to wake becomes current and survives scene loads. A later copy, for
    /// example one placed in a scene that gets reloaded, destroys its own GameObject before it
    /// touches the static field or useLocal.
    /// </summary>
    private void Awake()
    {
        // The duplicate check comes first, so the surviving instance is never replaced by one
        // created later.
        if (NetworkController.current != null)
        {
            Destroy(this.gameObject);
            return;
        }
        if(useLocal)
        masterServerIp = "127.0.0.1";

        NetworkController.current = this;
        // Needed because the connection must outlive the switch from the menu scene to the game
        // scene and back.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Runs the join as a coroutine so the loading screen can appear before the blocking network
    /// calls. StartCoroutine ties it to this object and requires the main thread.
    /// </summary>
    public void JoinServer(string ip, int port, string password = null)
    {
        StartCoroutine(_JoinServer(ip, port, password));
    }

    /// <summary>
    /// After one fixed-update yield, everything below runs on the main thread. Dns.GetHostEntry,
    /// the connect and the handshake read all block the frame until they finish.
    /// </summary>
    private IEnumerator _JoinServer(string ip, int port, string password = null)
    {
        CustomSceneManager.ShowLoadingScreen();
        // Yielding once lets the loading screen be drawn before the frame is held up by the
        // network work.
        yield return new WaitForFixedUpdate();
        try
        {
            // Any open connection is closed before a new one is made, so there is never more than
            // one gamesocket.
            if (gamesocket != null)
            {
                gamesocket.close();
                gamesocket = null;
            }

            // Only the literal loopback string skips DNS. Anything else, including "localhost" or
            // another numeric address, goes through Dns.GetHostEntry and takes the first address
            // returned. An empty address list keeps the original string.
            if (!ip.Equals("127.0.0.1"))
            {
                IPHostEntry host = Dns.GetHostEntry(ip);
                if (host.AddressList.Length > 0)
                {
                    ip = host.AddressList[0].ToString();
                }
            }
            // An empty password counts as no password, so "" and null produce the same handshake
            // line.
            if (password != null && password.Length == 0)
                password = null;
            // Only a non-empty password is hashed; the plain text is never written to the socket.
            if (password != null)
                password = MD5.CalculateMD5Hash(password);

            gamesocket = new TcpSocket(ip, port);
            // Tab-separated handshake of username, authentication id, the optional hashed password
            // and steamId. Without a password the line has three fields, as in "name\tid\tsteam".
            // With one it has four, as in "name\tid\thash\tsteam".
            gamesocket.writeLine(Userdata.current.username + "\t" + Userdata.current.GetAuthenticationId() + (password != null ? "\t" + password : "") + "\t" + Userdata.current.steamId);
            // The server answers with one line. Only the exact string "ok" counts as acceptance,
            // and any other text is treated as a refusal message.
            string serverResponse = gamesocket.readLine();
            if (serverResponse.Equals("ok"))
            {
                // The address is remembered only after acceptance, and it is the resolved address
                // rather than the host name. ReconnectWithSessionKey uses this pair.
                this.port = port;
                this.ip = ip;

                // The scene load is queued on the dispatcher rather than called directly, so it
                // runs when the dispatcher next drains its queue.
                UnityMainThreadDispatcher.Instance().Enqueue(() => { CustomSceneManager.LoadScene("game", false, true); });
            }
            else
            {
                // The refused connection is closed and cleared here. The menu controller may not
                // exist in the current scene, so a failure to show the error is swallowed and does
                // not go on to StopHost.
                gamesocket.client.Close();
                gamesocket = null;
                try
                {
                    // The server's reply text is inserted into the translated
                    // "wrong_server_password" message, so the player sees whatever the server sent
                    // back.
                    MainMenuController.current.showErrorPanel(string.Format(Translator.getMiscTranslation("wrong_server_password"), serverResponse));
                }
                catch
                {

                }
            }

        }
        catch
        {
            // Any exception above ends here: failed resolution, a failed connect, a failed write
            // or read, or a null reply throwing at Equals. StopHost then closes and clears the
            // socket and returns to the menu, or hides the loading screen there.
            StopHost();
        }
    }

    /// <summary>
    /// Main-thread entry point for a custom singleplayer game. The work itself happens in
    /// _PlayCustomSingleplayer.
    /// </summary>
    public void PlayCustomSingleplayer(string level, string cards, string map, int boss_monster, int intelligence)
    {
        StartCoroutine(_PlayCustomSingleplayer(level, cards, map, boss_monster, intelligence));
    }

    /// <summary>
    /// The master server answers with a single "host:port" line, which is then passed to
    /// JoinServer. The port is parsed on the worker thread, so a reply without a colon ends in
    /// this catch too.
    /// </summary>
    public IEnumerator _PlayCustomSingleplayer(string level, string cards, string map, int boss_monster, int intelligence)
    {
        CustomSceneManager.ShowLoadingScreen();
        // The yield lets the loading screen render before the worker thread is started.
        yield return new WaitForFixedUpdate();
        // The master-server exchange runs on its own thread, so DNS and the blocking read do not
        // stall the frame.
        new Thread(() =>
        {
            try
            {
                // A local copy, so resolving the name never overwrites the masterServerIp field.
                string ip = masterServerIp;
                // Name resolution sits inside the try, so a DNS failure hides the loading screen too.
                if (!ip.Equals("127.0.0.1"))
                {
                    IPHostEntry host = Dns.GetHostEntry(masterServerIp);
                    if (host.AddressList.Length > 0)
                    {
                        ip = host.AddressList[0].ToString();
                    }
                }

                // A short-lived connection used only for this one request and reply.
                TcpSocket masterSocket = new TcpSocket(ip, masterServerPort);
                // The packet constructor takes cards before level, the reverse of this method's
                // parameter order, and map after boss_monster.
                masterSocket.Send(new CreateCustomSingleplayerServerPacket(cards, level, boss_monster, map, intelligence));
                // The reply is split on ':' so that, for example, "game.host:4100" becomes host
                // "game.host" and port text "4100". Any parts after the second are ignored.
                string[] server_data = masterSocket.readLine().Split(':');
                // The master socket is closed before the port is parsed, so a reply with an
                // unreadable port still closes it.
                masterSocket.close();
                int server_port = int.Parse(server_data[1]);
                // JoinServer calls StartCoroutine, which must run on the main thread, so the
                // worker hands it over through the dispatcher. The worker then ends.
                UnityMainThreadDispatcher.Instance().Enqueue(() => { JoinServer(server_data[0], server_port); });
            }
            catch
            {
                // This is called from the worker thread directly, not through the dispatcher:
                // CustomSceneManager only records the wish, which its Update applies.
                CustomSceneManager.HideLoadingScreen();
            }
        }).Start();
    }

    /// <summary>
    /// Main-thread entry point for a campaign level. The name "tutorial" is handled locally and
    /// never reaches the master server.
    /// </summary>
    public void PlaySingleplayer(string level)
    {
        StartCoroutine(_PlaySingleplayer(level));
    }

    private IEnumerator _PlaySingleplayer(string level)
    {
        CustomSceneManager.ShowLoadingScreen();
        yield return new WaitForFixedUpdate();
        // Worker thread, for the same reason as in _PlayCustomSingleplayer.
        new Thread(() =>
        {
            // The tutorial needs no server. Its scene load is queued on the main thread and the
            // worker returns at once, with the loading screen still shown.
            if (level.Equals("tutorial"))
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() => { CustomSceneManager.LoadScene("tutorial", true, true); });
                return;
            }
            try
            {
                // A local copy, so resolving the name never overwrites masterServerIp.
                string ip = masterServerIp;
                if (!ip.Equals("127.0.0.1"))
                {
                    IPHostEntry host = Dns.GetHostEntry(masterServerIp);
                    if (host.AddressList.Length > 0)
                    {
                        ip = host.AddressList[0].ToString();
                    }
                }

                TcpSocket masterSocket = new TcpSocket(ip, masterServerPort);
                // The request carries the singleplayer save-state identifier, which is read on
                // this worker thread when the packet is built.
                masterSocket.Send(new CreateSingleplayerServerPacket(SingleplayerManager.current.loadStateIdentifier, level));
                // Same "host:port" reply format as the custom singleplayer request. The port text
                // must parse as an int, or the catch below runs.
                string[] server_data = masterSocket.readLine().Split(':');
                masterSocket.close();
                int server_port = int.Parse(server_data[1]);
                // Hands the resolved server to JoinServer on the main thread.
                UnityMainThreadDispatcher.Instance().Enqueue(() => { JoinServer(server_data[0], server_port); });
            }
            catch
            {
                // Hiding the loading screen happens on the worker thread (CustomSceneManager only
                // records it), while the error panel is shown through the dispatcher.
                CustomSceneManager.HideLoadingScreen();
                UnityMainThreadDispatcher.Instance().Enqueue(() => { MainMenuController.current.showErrorPanel(Translator.getTranslation("canvas.errorpanel.errormessage")); });
            }
        }).Start();
    }

    /// <summary>
    /// Main-thread entry point for hosting a multiplayer lobby. The password comes from the main
    /// menu input field.
    /// </summary>
    public void HostServer()
    {
        StartCoroutine(_HostServer());
    }

    /// <summary>
    /// The menu field is read before the first yield, while this still runs in the same frame as
    /// the call.
    /// </summary>
    private IEnumerator _HostServer()
    {
        // The password is read from the menu input when hosting begins, before Enter clears it. Any
        // failure, such as the menu not being loaded, leaves the server without a password.
        string password = null;
        try
        {
            password = MainMenuController.current.host_server_input.text;
            if (password.Length == 0)
                password = null;
        }
        catch { }
        // The hash is taken on the main thread before the worker starts, so the worker only
        // captures the result, which may be null.
        if (password != null)
            password = MD5.CalculateMD5Hash(password);
        CustomSceneManager.ShowLoadingScreen();
        yield return new WaitForFixedUpdate();
        // Worker thread for the master-server exchange, as in the singleplayer paths.
        new Thread(() =>
        {
            // Any failure, from name resolution to a reply without a colon, shows the error panel,
            // which also hides the loading screen.
            try
            {
                string ip = masterServerIp;
                if (!ip.Equals("127.0.0.1"))
                {
                    IPHostEntry host = Dns.GetHostEntry(masterServerIp);
                    if (host.AddressList.Length > 0)
                    {
                        ip = host.AddressList[0].ToString();
                    }
                }

                TcpSocket masterSocket = new TcpSocket(ip, masterServerPort);
                // The host's username and the hashed password, or null for an open lobby, are sent
                // with the fixed value 4.
                masterSocket.Send(new CreateMultiplayerServerPacket(Userdata.current.username, password, 4));
                string[] server_data = masterSocket.readLine().Split(':');
                masterSocket.close();
                // A reply without a second ':' part or with a non-numeric port throws here and
                // reaches the catch.
                int server_port = int.Parse(server_data[1]);
                // The host joins its own new server through the same JoinServer path that other
                // players use.
                UnityMainThreadDispatcher.Instance().Enqueue(() => { JoinServer(server_data[0], server_port); });
            }
            catch
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() => { MainMenuController.current.showErrorPanel(Translator.getTranslation("canvas.errorpanel.errormessage")); });
            }
        }).Start();
    }

    /// <summary>
    /// Ends the current connection and returns the client to the menu. It is called when a join
    /// attempt fails, and it is public for other callers.
    /// </summary>
    public void StopHost()
    {
        // Errors while closing are swallowed, so the field resets and the scene change below still
        // happen.
        try
        {
            if (gamesocket != null)
            {
                gamesocket.close();
                gamesocket = null;
            }
        }
        catch { }
        // Clearing ip is what makes ReconnectWithSessionKey return early after the player has
        // left.
        this.port = 0;
        this.ip = null;

        // Outside the menu this loads the menu scene. On the menu it only removes the loading
        // screen that the failed attempt left up.
        if (!SceneManager.GetActiveScene().name.Equals("menu"))
            CustomSceneManager.LoadScene("menu", true, true);
        else
            CustomSceneManager.HideLoadingScreen();
    }

    /// <summary>
    /// Closes the connection when the surviving instance is destroyed, for example when the
    /// application quits. The field is left as it is.
    /// </summary>
    private void OnDestroy()
    {
        if (gamesocket != null)
        {
            gamesocket.close();
        }
    }

    /// <summary>
    /// Async read callback. It runs on a thread-pool thread, so decoded packets are handed to the
    /// main thread through the dispatcher and then a new zero-byte read is posted. This chain is
    /// what keeps receiving going for the whole connection, and it ends with the connection, or
    /// when its socket (the read's state) is no longer the game socket.
    /// </summary>
    public void OnPacketReceive(IAsyncResult ar)
    {
        // The socket comes from the state object of the BeginRead call that produced this
        // callback.
        TcpSocket socket = (TcpSocket)ar.AsyncState;
        // A read started on a socket that has since been replaced, or that is no longer connected,
        // returns here without EndRead and without posting a new read, so its chain ends.
        if (socket != gamesocket || !socket.IsConnected) return;
        // The read asked for zero bytes, so completing it consumes nothing and the whole packet is
        // left in the stream for Receive.
        socket.stream.EndRead(ar);
        if (socket.stream.CanRead)
        {
            // Decoding happens on this thread-pool thread. Only the decoded array is passed on.
            var packet = socket.Receive();
            // The variable's type selects the SerializablePacket[] overload of OnPacketReceive,
            // which runs later on the main thread.
            UnityMainThreadDispatcher.Instance().Enqueue(() => { OnPacketReceive(packet); });
        }
        // Posting the next zero-byte read is what continues the chain. An exception above leaves
        // this line unreached, so no further read is posted on this socket.
        socket.stream.BeginRead(new byte[TcpSocket.transmission_bits], 0, 0, new AsyncCallback(OnPacketReceive), socket);
    }


    /// <summary>
    /// Expects a bracketed pair such as "(3.5,2)", which gives Vector2(3.5, 2). The first and last
    /// characters are dropped without checking them, and the numbers are read with dots whatever
    /// the culture.
    /// </summary>
    public static Vector2 parseVector2(string str)
    {
        // For "(3.5,2)", the length is 7, so Substring(1, 5) gives "3.5,2" and splitting gives
        // ["3.5", "2"]. A third value would be ignored, and a missing second value throws.
        string[] pos = str.Substring(1, str.Length - 2).Split(',');
        // InvariantCulture makes "3.5" parse the same on machines whose culture uses a comma as
        // the decimal separator.
        return new Vector2(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Runs on the main thread for each batch. A null batch is ignored. Each packet has its own
    /// try, so one failing handler is logged and the rest of the batch is still applied.
    /// </summary>
    private void OnPacketReceive(SerializablePacket[] packets)
    {
        if (packets == null)
            return;
        foreach (SerializablePacket recivedPacket in packets)
        {
            if (packetLogger)
                Debug.Log(new Packet(recivedPacket).ToString());
            try
            {
                // Type.ToString gives the full type name, namespace included. These case labels
                // therefore only match packet classes declared outside any namespace, and a moved
                // or renamed class falls through to default.
                string type = recivedPacket.GetType().ToString();
                switch (type)
                {
                    case "ChatMessagePacket":
                        {
                            ChatMessagePacket chatMessage = (ChatMessagePacket)recivedPacket;
                            // A missing or empty sender marks a message without a player, which is
                            // shown in blue instead of under a name.
                            if (chatMessage.sender == null || chatMessage.sender.Length == 0)
                                ChatController.current.showMessage(Color.blue, chatMessage.message);
                            else
                                ChatController.current.showMessage(chatMessage.sender, chatMessage.message);
                        }
                        break;
                    case "UpdateHostPacket":
                        {
                            UpdateHostPacket packet = (UpdateHostPacket)recivedPacket;

                            ClientController.current.isHost = packet.isHost;
                            // The start button is checked for null, because this can arrive when
                            // the lobby's start button is not present.
                            if (Objects.current.start_button != null)
                                Objects.current.start_button.gameObject.SetActive(packet.isHost);
                        }
                        break;
                    case "UpdatePlayerIdPacket":
                        {
                            UpdatePlayerIdPacket packet = (UpdatePlayerIdPacket)recivedPacket;

                            // The player id is stored before the pack-data request is sent, so it
                            // is already set when the replies arrive.
                            ClientController.current.player_id = packet.playerId;

                            gamesocket.Send(new RequestPackDataPacket());
                        }
                        break;
                    case "UpdatePlayerNumPacket":
                        {
                            UpdatePlayerNumPacket packet = (UpdatePlayerNumPacket)recivedPacket;

                            // Every row whose player_id matches is updated. The client's own
                            // player_num is copied from the row after the new value is written.
                            foreach (UserInfo entry in GameMenuController.userInfos)
                            {
                                if (entry.player_id.Equals(packet.playerId))
                                {
                                    entry._playernum = packet.playerNum;
                                    entry.updatePlayerColor();
                                    if (entry.player_id == ClientController.current.player_id)
                                        ClientController.current.player_num = entry.playernum;
                                }
                            }
                        }
                        break;
                    case "PlayerJoinedPacket":
                        {
                            PlayerJoinedPacket packet = (PlayerJoinedPacket)recivedPacket;
                            // A new lobby row is created for every join, without checking for an
                            // existing row with the same id.
                            UserInfo userInfo = Instantiate(Objects.current.userinfo_object, Objects.current.userinfo_parent).GetComponent<UserInfo>();

                            string name = packet.username;
                            // A username that parses as an int and matches a known card id is
                            // shown as that card's name. For example, "42" is shown as the name of
                            // card 42. Text that is not numeric throws in int.Parse, the throw is
                            // swallowed and the username is kept.
                            try
                            {
                                int card_id = int.Parse(packet.username);
                                if (CardManager.current.all_cards.ContainsKey(card_id))
                                    name = CardManager.current.all_cards[card_id].CardName;
                            }
                            catch { }

                            userInfo.setClientInfo(packet.id, packet.steam_id, name, packet.team, packet.playernum, packet.userlevel);
                        }
                        break;
                    case "PlayerQuitPacket":
                        {
                            PlayerQuitPacket packet = (PlayerQuitPacket)recivedPacket;

                            foreach (UserInfo entry in GameMenuController.userInfos)
                            {
                                if (entry.player_id.Equals(packet.player_id))
                                    Destroy(entry.gameObject);
                            }
                        }
                        break;
                    case "ClientListPacket":
                        {
                            ClientListPacket packet = (ClientListPacket)recivedPacket;

                            // One row per listed client is added. Rows that already exist are not
                            // removed here.
                            foreach (var client in packet.clients)
                            {
                                string name = client.username;
                                try
                                {
                                    int card_id = int.Parse(client.username);
                                    if (CardManager.current.all_cards.ContainsKey(card_id))
                                        name = CardManager.current.all_cards[card_id].CardName;
                                }
                                catch { }
                                UserInfo userInfo = Instantiate(Objects.current.userinfo_object, Objects.current.userinfo_parent).GetComponent<UserInfo>();

                                // Ready state is assigned before setClientInfo fills in the row.
                                userInfo.isReady = client.isReady;

                                userInfo.setClientInfo(client.id, client.steam_id, name, client.team, client.playernum, client.userlevel);
                                // The client's own row also sets ClientController's player number
                                // and team.
                                if (userInfo.player_id == ClientController.current.player_id)
                                {
                                    ClientController.current.player_num = userInfo.playernum;
                                    ClientController.current.myTeam = userInfo.team;
                                }
                            }
                        }
                        break;
                    case "SetReadyStatusPacket":
                        {
                            SetReadyStatusPacket packet = (SetReadyStatusPacket)recivedPacket;

                            foreach (UserInfo info in GameMenuController.userInfos)
                            {
                                if (info.player_id.Equals(packet.playerId))
                                {
                                    info.isReady = packet.isReady;
                                    // Only the client's own row gets a visible ready button; every
                                    // other matching row has its button hidden.
                                    info.setButtonVisible(info.player_id == ClientController.current.player_id);
                                    if (info.player_id == ClientController.current.player_id)
                                        ClientController.current.is_ready = info.isReady;
                                }
                            }
                        }
                        break;
                    case "DisplayBossPacket":
                        {
                            DisplayBossPacket packet = (DisplayBossPacket)recivedPacket;

                            foreach (UserInfo info in GameMenuController.userInfos)
                            {
                                if (info.player_id.Equals(packet.playerId))
                                {
                                    // The boss card id is looked up without a ContainsKey check.
                                    // Whatever the lookup throws is caught and logged by the
                                    // per-packet catch.
                                    Card card = CardManager.current.all_cards[packet.bossCardId];
                                    info.boss_image.sprite = card.MonsterImage;
                                    info.boss_name.text = card.CardName;
                                    info.boss_image.enabled = true;
                                }
                            }
                        }
                        break;
                    case "ReadyButtonPacket":
                        {
                            ReadyButtonPacket packet = (ReadyButtonPacket)recivedPacket;

                            // Enables or disables clicking on the start button while leaving it
                            // visible.
                            Objects.current.start_button.gameObject.GetComponent<Button>().interactable = packet.readyButtonEnabled;
                        }
                        break;
                    case "StartGamePacket":
                        {
                            StartGamePacket packet = (StartGamePacket)recivedPacket;
                            ChatController.current.showMessage(new Color(0.8f, 0.8f, 0.8f, 1), Translator.getMiscTranslation("starting_game"));
                            // The player-order panel is filled before the lobby panel is hidden
                            // and the game panel shown.
                            GameMenuController.current.updatePlayerOrderPanel();
                            GameMenuController.current.lobby_panel.gameObject.SetActive(false);
                            GameMenuController.current.game_panel.gameObject.SetActive(true);
                            GameMenuController.current.updateBuildCreditDisplay();
                            GameMenuController.current.updateEnergyDisplay();
                            // The map is loaded for the number of players the server reports.
                            MapController.current.loadMapForPlayers(packet.playerAmount);
                            // GameObject.Find only searches active objects, by exact name. This
                            // needs an active object named "Sound Source" with an AudioSource in
                            // the scene.
                            GameObject.Find("Sound Source").GetComponent<AudioSource>().Play();
                        }
                        break;
                    case "SetTitlePacket":
                        {
                            SetTitlePacket packet = (SetTitlePacket)recivedPacket;
                            GameMenuController.current.setTitle(packet.title, packet.subtitle);
                        }
                        break;
                    case "SetMaxAmountPacket":
                        {
                            SetMaxAmountPacket packet = (SetMaxAmountPacket)recivedPacket;
                            // All three limits are stored before the displays are refreshed, so
                            // each display reads the new maximum.
                            ClientController.current.summon_energy_max = packet.maxEnergy;
                            ClientController.current.max_build_credits = packet.maxBlocks;
                            ClientController.current.max_gem_credits = packet.maxGems;
                            GameMenuController.current.updateEnergyDisplay();
                            GameMenuController.current.updateBuildCreditDisplay();

                            // The gem display gets its maximum directly, instead of through an
                            // update method like energy and build credits.
                            GameMenuController.current.gemCredits.setMaxAmount(ClientController.current.max_gem_credits);
                        }
                        break;
                    case "SetEnergyPacket":
                        {
                            SetEnergyPacket packet = (SetEnergyPacket)recivedPacket;
                            // Stores the server's energy value and redraws the energy display from
                            // it.
                            ClientController.current.summon_energy = packet.energy;
                            GameMenuController.current.updateEnergyDisplay();
                        }
                        break;
                    case "SetBlockPacket":
                        {
                            SetBlockPacket packet = (SetBlockPacket)recivedPacket;

                            // Stores the server's build credit count and redraws the build credit
                            // display.
                            ClientController.current.build_credits = packet.blocks;
                            GameMenuController.current.updateBuildCreditDisplay();
                        }
                        break;
                    case "SetGemPacket":
                        {
                            SetGemPacket packet = (SetGemPacket)recivedPacket;

                            // The gem display is given the stored value rather than recomputing
                            // it.
                            ClientController.current.gem_credits = packet.gems;
                            GameMenuController.current.gemCredits.setAmount(ClientController.current.gem_credits);
                        }
                        break;
                    case "PhaseChangePacket":
                        {
                            PhaseChangePacket packet = (PhaseChangePacket)recivedPacket;

                            // The packet carries the phase as a number, which is cast straight to
                            // the Phases enum.
                            GameMenuController.current.currentPlayerPhase = (Phases)packet.phase;
                            GameMenuController.current.displayPhase(GameMenuController.current.currentPlayerPhase);

                            // Any open drop-card panel is closed on every phase change.
                            GameMenuController.current.dropCardPanel.gameObject.SetActive(false);

                            // Movement and summon helpers are shown only on the client's own turn
                            // and only in the two plan phases. In every other case they are hidden
                            // and the movement markers removed.
                            if (ClientController.isMyTurn)
                            {
                                if (GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_1 || GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_2)
                                {
                                    //Monster Movement
                                    MapController.current.showAllPossiblePlatforms();
                                    MapController.current.spawnSummonPlates();
                                    MapController.current.showMoveableMonsters();
                                }
                                else
                                {
                                    MapController.current.hideAllPossiblePlatforms();
                                    MapController.current.deleteSummonPlates();
                                    AngleCircle.removeMovementMarkers();
                                    MapController.current.hideMoveableMonsters();
                                }
                            }
                            else
                            {
                                MapController.current.hideAllPossiblePlatforms();
                                MapController.current.deleteSummonPlates();
                                AngleCircle.removeMovementMarkers();
                                MapController.current.hideMoveableMonsters();
                            }

                            // On the client's own draw phase a delayed request to move on is
                            // scheduled. See skipDrawPhase.
                            if (GameMenuController.current.currentPlayerPhase == Phases.DRAW_PHASE && ClientController.isMyTurn)
                            {
                                StartCoroutine(skipDrawPhase());
                            }
                        }
                        break;
                    case "SetSingleplayerPacket":
                        {
                            SetSingleplayerPacket packet = (SetSingleplayerPacket)recivedPacket;
                            // Stores the server's singleplayer flag on ClientController.
                            ClientController.current.isSinglePlayer = packet.isSingleplayer;
                        }
                        break;
                    case "SetLobbySettingsAvailablePacket":
                        {
                            SetLobbySettingsAvailablePacket packet = (SetLobbySettingsAvailablePacket)recivedPacket;
                            // The parent objects hold the map and AI pickers, so hiding them
                            // removes the whole setting row from the lobby.
                            GameMenuController.current.mapSelection.transform.parent.gameObject.SetActive(packet.settingsAvailable);
                            GameMenuController.current.aiSelection.transform.parent.gameObject.SetActive(packet.settingsAvailable);

                            // This break leaves the switch, so without lobby settings the saved
                            // map is not sent and no AIs are loaded.
                            if (!packet.settingsAvailable)
                                break;
                            // The last saved map name, such as "arena", is looked for as
                            // map_dir/arena.map. If the file exists, its content is sent to the
                            // server and the name is shown.
                            if (Userdata.current.lastMapName != null && Userdata.current.lastMapName.Length > 0)
                            {
                                if (File.Exists(Path.Combine(GameMenuController.map_dir, Userdata.current.lastMapName + ".map")))
                                {
                                    string lastMap = File.ReadAllText(Path.Combine(GameMenuController.map_dir, Userdata.current.lastMapName + ".map"));
                                    GameMenuController.current.selectedMapName.text = Userdata.current.lastMapName;
                                    gamesocket.Send(new MapChangePacket(lastMap));
                                }
                            }

                            // The AI list is loaded as a coroutine on this object whenever lobby
                            // settings are available, with or without a saved map.
                            StartCoroutine(GameMenuController.current.loadAis());

                        }
                        break;
                    case "CardSyncPacket":
                        {
                            CardSyncPacket packet = (CardSyncPacket)recivedPacket;

                            // Hands the server's card data to the card manager.
                            CardManager.current.syncCards(packet.cards);
                        }
                        break;
                    case "SetPlayerTurnPacket":
                        {
                            SetPlayerTurnPacket packet = (SetPlayerTurnPacket)recivedPacket;

                            // playerList and team_colors are both indexed by the player number
                            // from the packet.
                            GameMenuController.current.setTitle(GameMenuController.current.playerList[packet.playerNum].text, null);
                            GameMenuController.current.currentPlayerTurn = packet.playerTurn;
                            GameMenuController.current.currentPlayerNum = packet.playerNum;
                            GameMenuController.current.orderPlayerOrderPanel();
                            GameMenuController.current.title_display.color = MapManager.current.team_colors[GameMenuController.current.currentPlayerNum];
                            GameMenuController.current.subtitle_display.color = MapManager.current.team_colors[GameMenuController.current.currentPlayerNum];
                            // Every PlayerUnit in the scene has its already_attacked collection
                            // cleared at each turn change.
                            PlayerUnit[] units = FindObjectsOfType<PlayerUnit>();
                            for (int i = 0; i < units.Length; i++)
                            {
                                units[i].already_attacked.Clear();
                            }
                        }
                        break;
                    case "SetRoundPacket":
                        {
                            SetRoundPacket packet = (SetRoundPacket)recivedPacket;

                            // The round is stored before checkRoundEffects runs, so that call sees
                            // the new round.
                            GameMenuController.current.round = packet.round;
                            GameMenuController.current.checkRoundEffects();
                        }
                        break;
                    case "BuildPlatformPacket":
                        {
                            BuildPlatformPacket packet = (BuildPlatformPacket)recivedPacket;
                            // The packet's position is passed on to the map controller as it is.
                            MapController.current.buildPlatform(packet.position);
                        }
                        break;
                    case "DestroyPlatformPacket":
                        {
                            DestroyPlatformPacket packet = (DestroyPlatformPacket)recivedPacket;
                            // Mirrors BuildPlatformPacket through the map controller's destroy
                            // call.
                            MapController.current.destroyPlatform(packet.position);
                        }
                        break;
                    case "SetSelectedCardPacket":
                        {
                            SetSelectedCardPacket packet = (SetSelectedCardPacket)recivedPacket;
                            // The selected card is written to the underscore field directly. The
                            // card manager's own selection is cleared, and every card object in
                            // the panel redraws.
                            ClientController.current._selected_card = packet.selectedCard;
                            CardManager.current.selectedCard = null;
                            foreach (CardObject card in CardManager.current.cardPanel.GetComponentsInChildren<CardObject>())
                            {
                                card.UpdateDisplay();
                            }
                        }
                        break;
                    case "SpawnUnitPacket":
                        {
                            SpawnUnitPacket packet = (SpawnUnitPacket)recivedPacket;

                            // The unit is placed on the platform that map_layout holds for the
                            // packet position. The map is then regenerated to reflect the new
                            // unit.
                            PlayerUnit.createUnit(packet.cardId, MapManager.current.map_layout[packet.position], packet.owningPlayer, packet.isMainUnit);
                            MapController.current.generateMap();
                        }
                        break;
                    case "UsedCardPacket":
                        {
                            UsedCardPacket packet = (UsedCardPacket)recivedPacket;
                            var player = GameMenuController.current.playerList[packet.playerNum].text;
                            Card card = CardManager.current.all_cards[packet.cardId];
                            Vector2 position = packet.position;
                            // Normal cards only get a notification. Magic cards get a notification
                            // and a visual effect. Trap cards get the effect with no notification,
                            // so their use is not announced.
                            if (card.cardType == CardType.NORMAL)
                            {
                                Notification.showNotification(packet.cardId, string.Format(Translator.getMiscTranslation("summon_message_monster"), player, card.CardName));
                            }
                            else if (card.cardType == CardType.MAGIC)
                            {
                                Notification.showNotification(packet.cardId, string.Format(Translator.getMiscTranslation("summon_message_effect"), player, card.CardName));

                                CardEffect.SpawnMagicCardEffect(position, card);
                            }
                            else if (card.cardType == CardType.TRAP)
                            {
                                CardEffect.SpawnTrapCardEffect(position, card);
                            }
                        }
                        break;
                    case "TrapActivatedPacket":
                        {
                            TrapActivatedPacket packet = (TrapActivatedPacket)recivedPacket;
                            var player = GameMenuController.current.playerList[packet.playerNum].text;
                            Card card = CardManager.current.all_cards[packet.cardId];
                            Vector2 position = packet.position;

                            Notification.showNotification(packet.cardId, string.Format(Translator.getMiscTranslation("trap_triggered"), card.CardName, player));

                            // The packet's 2D position maps x to world x and y to world z, at
                            // height 0.
                            var go = Instantiate(Objects.current.cardEffect, new Vector3(position.x, 0, position.y), Objects.current.cardEffect.transform.rotation);
                            go.GetComponentInChildren<SpriteRenderer>().sprite = card.MonsterImage;

                            // A T_FREEZE trap shows its modifier, or nothing when it is 0, and
                            // stays until that many rounds later. For example, at round 5 with
                            // modifier 2 it is listed for removal at round 7. Other traps are
                            // listed for the current round.
                            if (card.attackEffect == "T_FREEZE")
                            {
                                go.GetComponentInChildren<TextMesh>().text = (card.trapModifier == 0 ? "" : "" + card.trapModifier);

                                GameMenuController.current.removeAtRound.Add(go, GameMenuController.current.round + card.trapModifier);
                            }
                            else
                            {
                                go.GetComponentInChildren<TextMesh>().text = "";

                                GameMenuController.current.removeAtRound.Add(go, GameMenuController.current.round);
                            }
                        }
                        break;
                    case "RemoveCardEffectPacket":
                        {
                            Vector2 position = ((RemoveCardEffectPacket)recivedPacket).position;

                            List<GameObject> toDestory = new List<GameObject>();
                            // Only the first effect at that position is removed, because the loop
                            // stops after the first match.
                            foreach (var entry in GameMenuController.current.trap_effects)
                            {
                                if (entry.Value.Equals(position))
                                {
                                    Destroy(entry.Key);
                                    toDestory.Add(entry.Key);
                                    break;
                                }
                            }
                            // Removal happens in a second loop so the collection is not changed
                            // while it is being enumerated.
                            foreach (var entry in toDestory)
                            {
                                GameMenuController.current.trap_effects.Remove(entry);
                            }
                        }
                        break;
                    case "UpdateUnitPacket":
                        {
                            UpdateUnitPacket packet = (UpdateUnitPacket)recivedPacket;

                            // Updates whether other units can move into the unit found at that
                            // position.
                            PlayerUnit.getByPos(packet.position).canMoveIn = packet.canMoveIn;
                        }
                        break;
                    case "OverrideUnitValuePacket":
                        {
                            OverrideUnitValuePacket packet = (OverrideUnitValuePacket)recivedPacket;

                            // Forwards a named value override to the unit found at that position.
                            PlayerUnit.getByPos(packet.position).overrideValue(packet.value_name, packet.value);
                        }
                        break;
                    case "MoveUnitPacket":
                        {
                            MoveUnitPacket packet = (MoveUnitPacket)recivedPacket;

                            // The unit is found by its old position and moved. The map is then
                            // regenerated.
                            PlayerUnit.getByPos(packet.fromPosition).movePlayer(packet.toPosition);
                            MapController.current.generateMap();
                            // On the client's own plan phases, summon plates are respawned because
                            // the free platforms have changed.
                            if (ClientController.isMyTurn && (GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_1 || GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_2))
                                MapController.current.spawnSummonPlates();
                        }
                        break;
                    case "PlayAttackEffectPacket":
                        {
                            PlayAttackEffectPacket packet = (PlayAttackEffectPacket)recivedPacket;
                            PlayerUnit unit = PlayerUnit.getByPos(packet.position);
                            // An attack effect for an empty position is ignored.
                            if (unit != null)
                                ClientController.current.spawnAttackEffect(unit.transform.position, unit.unit_id, packet.angle);
                        }
                        break;
                    case "KillUnitPacket":
                        {
                            KillUnitPacket packet = (KillUnitPacket)recivedPacket;
                            PlayerUnit unit = PlayerUnit.getByPos(packet.position);
                            // Losing the main unit hides that player's entry in playerList, which
                            // is indexed by owning_player.
                            if (unit.mainUnit)
                            {
                                GameMenuController.current.playerList[unit.owning_player].gameObject.SetActive(false);
                            }
                            // The dying effect is created from the unit's data before the unit is
                            // destroyed.
                            ClientController.current.spawnDyingUnit(unit.transform.position, MapManager.current.team_colors[unit.owning_player], unit.unit_id);
                            Destroy(unit.gameObject);
                        }
                        break;
                    case "EndGamePacket":
                        {
                            EndGamePacket packet = (EndGamePacket)recivedPacket;
                            // State 0 only hides the client's hand, build credits and energy bar,
                            // with no end screen. State 1 shows the win screen, state 2 the draw
                            // screen, and any other value changes nothing.
                            if (packet.endState == 0)
                            {
                                ClientController.current.cards.Clear();
                                CardManager.current.cardPanel.gameObject.SetActive(false);
                                GameMenuController.current.build_credits_text.transform.parent.gameObject.SetActive(false);
                                GameMenuController.current.energyBar.gameObject.SetActive(false);
                            }
                            else if (packet.endState == 1)
                            {
                                GameMenuController.current.game_panel.gameObject.SetActive(false);
                                GameMenuController.current.end_panel.gameObject.SetActive(true);
                                GameMenuController.current.end_panel.Find("Win").gameObject.SetActive(true);
                                // The winner text is taken from the packet and inserted into the
                                // translated message.
                                GameMenuController.current.end_panel.GetComponentInChildren<AnimatedText>().setText(string.Format(Translator.getMiscTranslation("game_end_win"), packet.winningPlayers));
                                // At game end the chat is opened if it was closed, and left as it
                                // is if already open.
                                if (!GameMenuController.current.chatbox_panel.gameObject.activeSelf)
                                    GameMenuController.current.toggleChat();
                            }
                            else if (packet.endState == 2)
                            {
                                GameMenuController.current.game_panel.gameObject.SetActive(false);
                                GameMenuController.current.end_panel.gameObject.SetActive(true);
                                GameMenuController.current.end_panel.Find("Win").gameObject.SetActive(false);
                                GameMenuController.current.end_panel.GetComponentInChildren<AnimatedText>().setText(Translator.getMiscTranslation("game_end_draw"));
                                if (!GameMenuController.current.chatbox_panel.gameObject.activeSelf)
                                    GameMenuController.current.toggleChat();
                            }
                        }
                        break;
                    case "DeckListPacket":
                        {
                            DeckListPacket packet = (DeckListPacket)recivedPacket;
                            
                            // Old rows are passed to Destroy, which Unity carries out at the end
                            // of the frame, so the new rows are added alongside them until then.
                            foreach (Transform entry in Objects.current.deckEntry_parent.transform)
                            {
                                Destroy(entry.gameObject);
                            }

                            bool firstEntry = true;
                            Button storedDeck = null;
                            foreach (var deck in packet.decks)
                            {
                                int heroCard = 0;
                                // A negative hero card id falls back to card 0 for the picture.
                                if (deck.heroCard >= 0)
                                    heroCard = deck.heroCard;

                                // Until a stored deck is clicked below, the first deck's name
                                // stands as the selection.
                                if (firstEntry)
                                {
                                    GameMenuController.current.selectedDeckName.text = deck.deckName;
                                    firstEntry = false;
                                }
                                var entry = Instantiate(Objects.current.deckEntry_object, Objects.current.deckEntry_parent);
                                // The entries are inactive while the list is closed, so inactive
                                // children are searched too. This relies on the prefab's order of
                                // children: the first Text is the name, the second the card count,
                                // and the second Image is the hero picture.
                                entry.GetComponentsInChildren<Text>(true)[0].text = deck.deckName;
                                entry.GetComponentsInChildren<Text>(true)[1].text = string.Format(Translator.getMiscTranslation("deck.cardcount"), deck.cardCount);
                                entry.GetComponentsInChildren<Image>(true)[1].sprite = CardManager.current.all_cards[heroCard].MonsterImage;
                                // Each button's listener captures its own deck from the foreach
                                // variable, so clicking reports that deck's id and name.
                                entry.GetComponentInChildren<Button>(true).onClick.AddListener(() => {
                                    GameMenuController.current.selectedDeckIndexChanged(deck.id);
                                    GameMenuController.current.closeDeckSelection();
                                    GameMenuController.current.selectedDeckName.text = deck.deckName;
                                });
                                // Clicking the stored deck once restores the last choice. An index
                                // of 0 or less never auto-selects, and the first deck's name is
                                // shown instead. The click closes the list, so it comes after every
                                // entry is filled.
                                if (Userdata.current.lastDeckIndex > 0 && Userdata.current.lastDeckIndex == deck.id)
                                    storedDeck = entry.GetComponentInChildren<Button>(true);
                            }
                            // Invoking the stored button runs the same listener as a real click,
                            // which selects the deck, closes the list and shows its name.
                            if (storedDeck != null)
                                storedDeck.onClick.Invoke();
                        }
                        break;
                    case "BossHealthPacket":
                        {
                            BossHealthPacket packet = (BossHealthPacket)recivedPacket;

                            PlayerUnit[] units = FindObjectsOfType<PlayerUnit>();
                            for (int i = 0; i < units.Length; i++)
                            {
                                PlayerUnit unit = units[i];
                                // Only the main units of the given player get the health value,
                                // which goes to their BossLife child.
                                if (unit.mainUnit && unit.owning_player == packet.palyerId)
                                    unit.GetComponentInChildren<BossLife>().setHealth(packet.bossHealth);
                            }
                        }
                        break;
                    case "ShowUnlockPacket":
                        {
                            ShowUnlockPacket packet = (ShowUnlockPacket)recivedPacket;

                            // Shows the unlock screen for the pack and card ids sent by the
                            // server.
                            GameMenuController.current.showUnlockedScreen(packet.unlockedPackId, true, packet.unlockedCardId);
                        }
                        break;
                    case "MapChangePacket":
                        {
                            MapChangePacket packet = (MapChangePacket)recivedPacket;
                            // Map loading runs as a coroutine on this object, so it continues
                            // across frames and stops if this object is destroyed.
                            StartCoroutine(MapManager.current.loadMap(packet.mapData));
                        }
                        break;
                    case "SetReconnectKeyPacket":
                        {
                            SetReconnectKeyPacket packet = (SetReconnectKeyPacket)recivedPacket;

                            // Stored for ReconnectWithSessionKey, which sends it as the first
                            // field of the reconnect line.
                            GameMenuController.current.reconnect_key = packet.reconnectKey;
                        }
                        break;
                    case "TeamChangePacket":
                        {
                            TeamChangePacket packet = (TeamChangePacket)recivedPacket;

                            foreach (UserInfo entry in GameMenuController.userInfos)
                            {
                                // Every matching row gets the new team. The client's own team is
                                // then copied from the row.
                                if (entry.player_id == packet.playerId)
                                {
                                    entry._team = packet.team;
                                    entry.updateTeam();
                                    if (entry.player_id == ClientController.current.player_id)
                                        ClientController.current.myTeam = entry.team;
                                }
                            }
                        }
                        break;
                    case "UnitHealthPacket":
                        {
                            UnitHealthPacket packet = (UnitHealthPacket)recivedPacket;

                            PlayerUnit unit = PlayerUnit.getByPos(packet.unitPosition);
                            // A health update for an empty position is ignored.
                            if (unit != null)
                                unit.updateHealth(packet.health);
                        }
                        break;
                    case "SetPlatformOwnerPacket":
                        {
                            SetPlatformOwnerPacket packet = (SetPlatformOwnerPacket)recivedPacket;

                            Platform platform = MapManager.current.map_layout[packet.position];

                            platform.captured_by_player = packet.owningPlayer;
                            // An owner of 0 or more colours both the sprite and the first material
                            // with that team's colour. A negative owner resets both to white.
                            if (platform.captured_by_player >= 0)
                            {
                                platform.gameObject.GetComponentInChildren<SpriteRenderer>().color = MapManager.current.team_colors[platform.captured_by_player];

                                // Renderer.materials returns this renderer's own material
                                // instances, so the colour change affects only this platform.
                                platform.GetComponent<MeshRenderer>().materials[0].color = MapManager.current.team_colors[platform.captured_by_player];
                            }
                            else
                            {

                                platform.gameObject.GetComponentInChildren<SpriteRenderer>().color = Color.white;

                                platform.GetComponent<MeshRenderer>().materials[0].color = Color.white;
                            }
                        }
                        break;
                    case "GiveCreditsPacket":
                        {
                            GiveCreditsPacket packet = (GiveCreditsPacket)recivedPacket;
                            // Shows the received coin amount with a leading "+ " and makes its
                            // panel visible.
                            GameMenuController.current.received_coins_display.text = "+ " + packet.receivedCoins;
                            GameMenuController.current.received_coins_display.transform.parent.gameObject.SetActive(true);
                        }
                        break;
                    case "GivePackPacket":
                        {
                            GivePackPacket packet = (GivePackPacket)recivedPacket;
                            // A pack id of -1 shows the received-pack panel in its loading state
                            // with empty text. Any other id loads the pack's name and image and
                            // shows "+1".
                            if (packet.pack_id == -1)
                            {
                                GameMenuController.current.received_pack_display.transform.parent.gameObject.SetActive(true);
                                GameMenuController.current.received_pack_loading.transform.gameObject.SetActive(true);
                                GameMenuController.current.received_pack_display.gameObject.SetActive(false);
                                GameMenuController.current.received_pack_text.text = "";
                            }
                            else
                            {
                                GameMenuController.current.received_pack_loading.transform.gameObject.SetActive(false);
                                GameMenuController.current.received_pack_display.gameObject.SetActive(true);
                                GameMenuController.current.received_pack_display.load(packet.pack_id, packet.pack_name, packet.pack_image, downloaded: false);
                                GameMenuController.current.received_pack_text.text = "+1";
                                GameMenuController.current.received_pack_display.transform.parent.gameObject.SetActive(true);
                            }
                        }
                        break;
                    case "AiReactionPacket":
                        {
                            AiReactionPacket packet = (AiReactionPacket)recivedPacket;
                            PlayerUnit[] units = FindObjectsOfType<PlayerUnit>();
                            for (int i = 0; i < units.Length; i++)
                            {
                                PlayerUnit unit = units[i];
                                // Only the first main unit of the AI player gets a bubble, because
                                // the break below stops the search after it.
                                if (unit.mainUnit && unit.owning_player == packet.playerId)
                                {
                                    GameObject reactionBubble = Instantiate(GameMenuController.current.reactionBubblePrefab);
                                    try
                                    {
                                        // DestroyAfter removes the bubble once its time of 5 has
                                        // passed, so bubbles never pile up.
                                        reactionBubble.AddComponent<DestroyAfter>().time_to_destroy = 5;

                                        reactionBubble.transform.position = unit.transform.position + Vector3.up;
                                        // The message key is lowercased before it is looked up in
                                        // the "reaction" section.
                                        reactionBubble.GetComponentInChildren<TextMeshProUGUI>().SetText(Translator.getTranslationSection("reaction", packet.messageKey.ToLower()));
                                    }
                                    catch (Exception e)
                                    {
                                        // A bubble that failed during setup is destroyed at once
                                        // and the error logged, so no empty bubble stays on
                                        // screen.
                                        Destroy(reactionBubble);
                                        Debug.LogException(e);
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    case "TooMuchCardsInHandPacket":
                        {
                            int max = ((TooMuchCardsInHandPacket)recivedPacket).maxCards;
                            // The limit is stored so the drop-card panel knows how many cards the
                            // hand may keep.
                            GameMenuController.current.maxCards = max;
                            // The excess is the hand size minus the limit. For example, 8 cards
                            // with a limit of 7 uses the singular text with 1, while 9 cards uses
                            // the plural text with 2.
                            if (ClientController.current.cards.Count - max == 1)
                                GameMenuController.current.dropCardText.text = string.Format(Translator.getMiscTranslation("card_hand_limit_reached.single"), ClientController.current.cards.Count - max);
                            else
                                GameMenuController.current.dropCardText.text = string.Format(Translator.getMiscTranslation("card_hand_limit_reached.multiple"), ClientController.current.cards.Count - max);
                            GameMenuController.current.dropCardPanel.gameObject.SetActive(true);
                        }
                        break;
                    case "DisconnectPacket":
                        {
                            // Leaving the game is handed to the game menu controller.
                            GameMenuController.current.DisconnectFromNetwork();
                        }
                        break;
                    case "CustomCampaignCompletePacket":
                        {
                            // Only a custom campaign with a stored path records progress;
                            // otherwise the packet does nothing.
                            if (SingleplayerManager.current.customCampaignPath != null && SingleplayerManager.current.customCampaignPath.Length > 0)
                            {
                                var progress = SingleplayerManager.current.getCustomCampaignProgress(SingleplayerManager.current.customCampaignPath);
                                // Progress is a space-separated list of levels. Padding both
                                // strings with spaces makes this a whole-word match, so "12" does
                                // not count as level "2" being done. An already recorded level
                                // leaves through this break.
                                if ((" " + progress + " ").Contains(" " + LevelSelectCamera.current.level_selected + " "))
                                    break;
                                // A single space is added only when needed, so the list stays
                                // separated by single spaces.
                                if (progress.Length > 0 && !progress.EndsWith(" "))
                                    progress += " ";
                                progress += LevelSelectCamera.current.level_selected;
                                // The updated list is written by a coroutine on this object.
                                StartCoroutine(SingleplayerManager.current.writeCustomCampaignProgress(SingleplayerManager.current.customCampaignPath, progress));
                            }
                        }
                        break;
                    case "PlayerStatsPacket":
                        {
                            PlayerStatsPacket packet = (PlayerStatsPacket)recivedPacket;
                            // Passes the whole stats packet to the game menu to display.
                            GameMenuController.current.showStats(packet);
                        }
                        break;
                    default:
                        // Unknown packet types are only logged, so a server sending newer packets
                        // does not break the batch.
                        Debug.Log("Unknown Packet " + recivedPacket);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // The packet is dumped after the exception even when packetLogger is off, so the
                // failing packet can be seen in the log.
                Debug.Log(new Packet(recivedPacket).ToString());
            }
        }
    }

    /// <summary>
    /// Re-opens the connection to the last joined server using the reconnect key the server handed
    /// out earlier.
    /// </summary>
    public void ReconnectWithSessionKey()
    {
        // ip is null before any successful join and after StopHost.
        if (ip == null)
            return;
        gamesocket.client.Close();
        // Replacing gamesocket ends the old read chain, because its next callback sees a different
        // socket.
        gamesocket = new TcpSocket(ip, port);
        // The first zero-byte read is posted before the reconnect line is written, so the server's
        // answer is picked up by the receive chain.
        gamesocket.stream.BeginRead(new byte[TcpSocket.transmission_bits], 0, 0, new AsyncCallback(OnPacketReceive), gamesocket);
        // Tab-separated reconnect line: the stored reconnect key, then last_packet.
        gamesocket.writeLine(GameMenuController.current.reconnect_key + "\t" + last_packet);
    }

    /// <summary>
    /// Started on the client's own draw phase. After one second it asks to move on, provided it is
    /// still the client's turn.
    /// </summary>
    public IEnumerator skipDrawPhase()
    {
        yield return new WaitForSeconds(1f);
        // The turn is checked again after the wait because it may have passed in the meantime. The
        // phase is passed along so the request only applies while the draw phase is still current.
        if (ClientController.isMyTurn)
            GameMenuController.current.RequestNextTurnIfPhase((int)Phases.DRAW_PHASE);
    }
}
