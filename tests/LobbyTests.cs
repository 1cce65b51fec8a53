using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The lobby in the game scene, joined from the menu, with the server stand-in sending the server's side.
public class LobbyTests
{
    const string Rows = "Canvas/Lobby/Players/";

    internal static ServerStandIn Join()
    {
        var server = Harness.Server();
        Harness.Start("menu");
        lock (Harness.ServerLog) Harness.ServerLog.Clear();
        NetworkController.current.JoinServer("127.0.0.1", server.gamePort);
        Assert.True(Harness.Until(() => GameMenuController.current != null && Harness.ServerSaw("joins")));
        return server;
    }

    internal static void Send(ServerStandIn server, string packet, Func<bool> until)
    {
        server.SendLine(packet);
        // The packet is the assertion message, so a timeout names the packet the game did not
        // follow.
        Assert.True(Harness.Until(until), packet);
    }

    /// <summary>
    /// Counts matching log lines, so a test can check that a packet went out an exact number of
    /// times.
    /// </summary>
    static int Seen(string text) { lock (Harness.ServerLog) return Harness.ServerLog.Count(l => l.Contains(text)); }

    static string Client(int id, string name, int team, long steam = -1, bool ready = false)
    {
        // playernum copies team and userlevel is id + 2, so Client(1, "Alice", 0) shows "Level:
        // 3".
        return "{\"id\":" + id + ",\"steam_id\":" + steam + ",\"username\":\"" + name + "\",\"team\":" + team + ",\"playernum\":" + team + ",\"userlevel\":" + (id + 2) + ",\"isReady\":" + (ready ? "true" : "false") + "}";
    }

    static void Roster(ServerStandIn server, params string[] clients)
    {
        // The game answers the player id with RequestPackDataPacket, and the list is only sent
        // after that answer.
        Send(server, "UpdatePlayerIdPacket {\"playerId\":1}", () => Harness.ServerSaw("RequestPackDataPacket"));
        Send(server, "ClientListPacket {\"clients\":[" + string.Join(",", clients) + "]}", () => GameMenuController.userInfos.Length == clients.Length);
    }

    [Fact]
    public void RosterShowsRowsAndFollowsJoinsAndQuits()
    {
        var server = Join();
        Roster(server, Client(1, "Alice", 0), Client(2, "3", 1, 0, true));
        // Player id 1 is Alice's, so the client takes her playernum 0 and team 0.
        Assert.Equal((0, 0), (ClientController.current.player_num, ClientController.current.myTeam));
        string rows = Harness.Show(Rows);
        Assert.Contains("Name  \"Alice\"\n    Level  \"Level: 3\"", rows);
        Assert.Contains("(image avatar)\n      Placeholder  \"?\"", rows);
        // The name "3" shows as the card Stone Golem. A steam_id of -1 shows a "?" placeholder, 0
        // a phone avatar and 5 a pc avatar.
        Assert.Contains("(image phone avatar)\n    Name  \"Stone Golem\"", rows);
        // Team 1 is labelled "Team 2".
        Assert.Contains("Label  \"Team 2\"", rows);
        Assert.Contains("NotReady  \"not ready\"", rows);
        Assert.Contains("Ready  \"ready\"", rows);
        Send(server, "PlayerJoinedPacket " + Client(3, "Carol", 2, 5), () => GameMenuController.userInfos.Length == 3);
        Assert.Contains("(image pc avatar)\n    Name  \"Carol\"", Harness.Show(Rows));
        Send(server, "PlayerQuitPacket {\"player_id\":2}", () => GameMenuController.userInfos.Length == 2);
        Assert.DoesNotContain("Stone Golem", Harness.Show(Rows));
    }

    [Fact]
    public void HostKicksAndChangesTeamsAndColoursOthersDoNot()
    {
        var server = Join();
        Send(server, "UpdateHostPacket {\"isHost\":true}", () => Harness.Show("Canvas/Lobby").Contains("Start"));
        Roster(server, Client(1, "Alice", 0), Client(2, "Bob", 1));
        string bob = Rows + "PlayerRow(Clone)#2/";
        // As host, every other player's row has Kick, but the player's own row does not.
        Assert.DoesNotContain("Kick", Harness.Show(Rows + "PlayerRow(Clone)#1"));
        // Kick, a team change to 3, and a Colour click on Bob (playernum 1) produce the three
        // packets awaited below; the Colour click sends playerNum 0.
        Harness.Run("click " + bob + "Kick", "set " + bob + "Team 3", "click " + bob + "Colour");
        Assert.True(Harness.Until(() => Harness.ServerSaw("DropKickPacket {\"player_id\":2}") && Harness.ServerSaw("TeamChangePacket {\"playerId\":2,\"team\":3}")
            && Harness.ServerSaw("UpdatePlayerNumPacket {\"playerId\":2,\"playerNum\":0}")));

        var alice = GameMenuController.userInfos.First(u => u.player_id == 1);
        Send(server, "TeamChangePacket {\"playerId\":1,\"team\":2}", () => alice.teamDropdown.value == 2);
        Send(server, "UpdatePlayerNumPacket {\"playerId\":1,\"playerNum\":3}", () => ClientController.current.player_num == 3);
        // The server-sent team and playernum reach Alice's dropdown, the client's team, and her
        // colour from team_colors[3]. No TeamChangePacket for her goes back.
        Assert.Equal((2, MapManager.current.team_colors[3]), (ClientController.current.myTeam, alice.teamColor.colors.normalColor));
        Assert.False(Harness.ServerSaw("TeamChangePacket {\"playerId\":1"));

        Send(server, "UpdateHostPacket {\"isHost\":false}", () => !Harness.Show("Canvas/Lobby").Contains("Start"));
        Send(server, "PlayerJoinedPacket " + Client(3, "Carol", 2), () => GameMenuController.userInfos.Length == 3);
        int sent = Seen("TeamChangePacket {");
        // Without host rights, the team changes are not sent and the Colour button refuses the
        // click.
        string said = Harness.Run("set " + Rows + "PlayerRow(Clone)#3/Team 0", "click " + Rows + "PlayerRow(Clone)#3/Colour", "set " + bob + "Team 1");
        Assert.Contains("Colour is not interactable", said);
        // Twenty frames give any packet time to leave before the count taken before the clicks is
        // compared.
        Harness.Frames(20);
        Assert.Equal(sent, Seen("TeamChangePacket {"));
    }

    [Fact]
    public void ReadyButtonSendsAndFollowsTheServer()
    {
        var server = Join();
        Roster(server, Client(1, "Alice", 0));
        Harness.Run("click Canvas/Lobby/Ready");
        Assert.True(Harness.Until(() => Harness.ServerSaw("SetReadyStatusPacket {\"playerId\":0,\"isReady\":true}")));
        // The button stays disabled until the server confirms readiness.
        Assert.Contains("Ready  [button disabled]", Harness.Show("Canvas/Lobby/Ready"));
        Send(server, "SetReadyStatusPacket {\"playerId\":1,\"isReady\":true}", () => ClientController.current.is_ready);
        Assert.Equal("Ready  [button]\n  Text  \"Ready\"\n", Harness.Show("Canvas/Lobby/Ready"));
        Assert.Contains("Ready  \"ready\"", Harness.Show(Rows));
        // A ready row is shown in green at 0.4 alpha.
        Assert.Equal(new Color(0f, 1f, 0f, 0.4f), GameMenuController.userInfos[0].panel.color);

        // As host, Start is shown but disabled until ReadyButtonPacket enables it.
        Send(server, "UpdateHostPacket {\"isHost\":true}", () => Harness.Show("Canvas/Lobby/Start").Contains("[button disabled]"));
        Send(server, "ReadyButtonPacket {\"readyButtonEnabled\":true}", () => Harness.Show("Canvas/Lobby/Start").Contains("Start  [button]"));
        Harness.Run("click Canvas/Lobby/Start");
        Assert.True(Harness.Until(() => Harness.ServerSaw("StartGamePacket")));
    }

    [Fact]
    public void DeckChoiceIsSentShownAndChosenAgainByTheNextList()
    {
        // A heroCard of -1 is shown as card 0, as checked below.
        const string decks = "DeckListPacket {\"decks\":[{\"id\":4,\"deckName\":\"Fire\",\"heroCard\":2,\"cardCount\":20},{\"id\":7,\"deckName\":\"Stone\",\"heroCard\":-1,\"cardCount\":18}]}";
        var server = Join();
        Send(server, decks, () => Harness.Show("Decks").Contains("Stone"));
        Assert.Contains("Name  \"Fire\"\n  Cards  \"20 cards\"\n  Hero  (image card 2)", Harness.Show("Decks/DeckEntry(Clone)#1"));
        Assert.Contains("Hero  (image card 0)", Harness.Show("Decks/DeckEntry(Clone)#2"));
        // Before any choice, the list's first deck, Fire, is the selected one.
        Assert.Contains("\"Fire\"", Harness.Show("Canvas/Lobby/Deck/SelectedDeck"));
        Harness.Run("click Decks/DeckEntry(Clone)#2");
        // Choosing entry #2 sends its id 7, shows Stone and closes the window.
        Assert.True(Harness.Until(() => Harness.ServerSaw("SelectDeckPacket {\"deckId\":7}")));
        Assert.Contains("\"Stone\"", Harness.Show("Canvas/Lobby/Deck/SelectedDeck"));
        Assert.DoesNotContain("DeckWindow", Harness.Show("Canvas"));

        // The next list comes while the window is closed, the remembered deck first: every entry still fills.
        Send(server, "DeckListPacket {\"decks\":[{\"id\":7,\"deckName\":\"Stone\",\"heroCard\":-1,\"cardCount\":18},{\"id\":4,\"deckName\":\"Fire\",\"heroCard\":2,\"cardCount\":20}]}", () => Seen("SelectDeckPacket {\"deckId\":7}") == 2);
        Harness.Frames(2);
        Assert.Contains("\"Stone\"", Harness.Show("Canvas/Lobby/Deck/SelectedDeck"));
        Assert.DoesNotContain("DeckWindow", Harness.Show("Canvas"));
        GameMenuController.current.openDeckSelection();
        // Opened afterwards, the window shows Fire, now in second place, filled in.
        Assert.Contains("Name  \"Fire\"\n  Cards  \"20 cards\"\n  Hero  (image card 2)", Harness.Show("Decks/DeckEntry(Clone)#2"));
    }

    [Fact]
    public void MapChoiceIsSentRememberedAndLoaded()
    {
        var server = Join();
        Directory.CreateDirectory("maps");
        // The copy differs from default.map only in its title. It lies in the working folder that
        // Join's Start created.
        File.WriteAllText("maps/arena.map", File.ReadAllText("data/maps/default.map").Replace("\"Default\"", "\"Arena\""));
        Assert.DoesNotContain("MapSettings", Harness.Show("Canvas/Lobby"));
        Send(server, "SetLobbySettingsAvailablePacket {\"settingsAvailable\":true}", () => Harness.Show("Canvas/Lobby").Contains("MapSettings"));
        Harness.Run("click Canvas/Lobby/MapSettings/ChooseMap", "wait 0.2");
        string list = Harness.Show("Maps");
        Assert.Contains("Title  \"Default\"", list);
        Assert.Contains("Preview  (image )\n    Title  \"Arena\"", list);
        Harness.Run("click Maps/MapEntry(Clone)#2");
        // The chosen map travels as its JSON text.
        Assert.True(Harness.Until(() => Harness.ServerSaw("MapChangePacket {\"mapData\":\"{\\n  \\\"map_version\\\"")));
        // The file name "arena", not the title, is remembered, and the window closes.
        Assert.Equal(("arena", false), (Userdata.current.lastMapName, Harness.Show("Canvas").Contains("MapWindow")));
        Assert.Contains("\"Arena\"", Harness.Show("Canvas/Lobby/MapSettings/SelectedMap"));

        Send(server, "SetLobbySettingsAvailablePacket {\"settingsAvailable\":false}", () => !Harness.Show("Canvas/Lobby").Contains("Settings"));
        // Turning the settings off and on makes the game send the remembered map again, so the
        // count reaches 2.
        Send(server, "SetLobbySettingsAvailablePacket {\"settingsAvailable\":true}", () => Seen("MapChangePacket {") == 2);
        Harness.Run("click Canvas/Lobby/MapSettings/ChooseMap", "click Maps/MapEntry(Clone)#1");
        // Choosing Default sends an empty mapData.
        Assert.True(Harness.Until(() => Harness.ServerSaw("MapChangePacket {\"mapData\":\"\"}")));
        // When the server sends an empty mapData, the game loads the default layout of 61
        // platforms, one of them at -4,-4.
        Send(server, "MapChangePacket {\"mapData\":\"\"}", () => MapManager.current.map_layout.Count == 61);
        Assert.Contains("Platform -4,-4", Harness.Show("Map"));
    }

    [Fact]
    public void AiPlayersAreAddedAndKickedByChatCommands()
    {
        var server = Join();
        Send(server, "SetLobbySettingsAvailablePacket {\"settingsAvailable\":true}", () => Harness.Show("AiSelection").Contains("Champion"));
        // The reply's closing newline adds no entry, and the first one is shown.
        Assert.Contains("[dropdown 0: Rookie (IQ 80) | Veteran (IQ 110) | Champion (IQ 140)]\n  Label  \"Rookie (IQ 80)\"", Harness.Show("AiSelection").Replace("\r", ""));
        // Index 1 (Veteran) goes out as "/addbot 2", one above the index. KickAis goes out as
        // "/kickbots", and both chat lines carry the sender Unnamed.
        Harness.Run("set AiSelection 1", "click AiSettings/AddAi", "click AiSettings/KickAis");
        Assert.True(Harness.Until(() => Harness.ServerSaw("ChatMessagePacket {\"sender\":\"Unnamed\",\"message\":\"/addbot 2\"}")
            && Harness.ServerSaw("ChatMessagePacket {\"sender\":\"Unnamed\",\"message\":\"/kickbots\"}")));
    }

    [Fact]
    public void ChatSendsTypedLinesAndShowsReceivedOnes()
    {
        var server = Join();
        Harness.Run("set Canvas/ChatBox/Input hello there", "key Return");
        Assert.True(Harness.Until(() => Harness.ServerSaw("ChatMessagePacket {\"sender\":\"Unnamed\",\"message\":\"hello there\"}")));
        // Return sends the line and empties the input.
        Assert.Contains("[input \"\"]", Harness.Show("Canvas/ChatBox/Input"));
        Send(server, "ChatMessagePacket {\"sender\":\"Bob\",\"message\":\"hi\"}", () => Harness.Show("Messages").Contains("\"Bob: hi\""));
        Harness.Run("click Canvas/ChatButton");
        Assert.DoesNotContain("ChatBox", Harness.Show("Canvas"));
        // With the chat closed, an incoming line raises the notification, and reopening the chat
        // clears it.
        Send(server, "ChatMessagePacket {\"sender\":\"\",\"message\":\"Bob joined\"}", () => Harness.Show("Canvas").Contains("ChatNotification  \"New message\""));
        Harness.Run("click Canvas/ChatButton");
        Assert.Contains("Line(Clone)  \"Bob joined\"", Harness.Show("Messages"));
        // A line with an empty sender is shown as bare text in blue. It is child 1, after Bob's
        // line.
        Assert.Equal(Color.blue, Objects.current.chat_parent.GetChild(1).GetComponent<Text>().color);
        Assert.DoesNotContain("ChatNotification", Harness.Show("Canvas"));
    }

    [Fact]
    public void BossTitleAndSingleplayerRows()
    {
        var server = Join();
        Roster(server, Client(1, "Alice", 0));
        Send(server, "SetSingleplayerPacket {\"isSingleplayer\":true}", () => ClientController.current.isSinglePlayer);
        // Client 9, named "3", is the boss player of this singleplayer lobby.
        Send(server, "PlayerJoinedPacket " + Client(9, "3", 1), () => GameMenuController.userInfos.Length == 2);
        Send(server, "DisplayBossPacket {\"playerId\":9,\"bossCardId\":3}", () => Harness.Show(Rows).Contains("BossName  \"Stone Golem\""));
        string golem = Harness.Show(Rows + "PlayerRow(Clone)#2");
        Assert.Contains("Boss  (image card 3)", golem);
        // In singleplayer the boss's row has no team control and a disabled Colour button.
        Assert.DoesNotContain("Team", golem);
        Assert.Contains("Colour  [button disabled]", golem);
        Send(server, "SetTitlePacket {\"title\":\"Level 3\",\"subtitle\":\"The golem awakes\"}", () => Harness.Show("Canvas/Title").Contains("Level 3"));
        Assert.Contains("\"The golem awakes\"", Harness.Show("Canvas/Subtitle"));
    }

    [Fact]
    public void LeavingReturnsToAWorkingMenu()
    {
        var server = Join();
        Harness.Run("click Canvas/Menu", "click Canvas/Pause/Leave", "wait 0.1");
        Assert.True(Harness.Until(() => Harness.ServerSaw("DisconnectPacket") && Harness.ServerSaw("left")));
        Assert.Contains("MainMenu", Harness.Show("Canvas/Menu"));
        // Leaving drops the game socket, so the next Join starts a fresh connection.
        Assert.Null(NetworkController.current.gamesocket);

        Join();
        // This time the server ends the session, and the menu must come back in working order.
        Send(server, "DisconnectPacket {}", () => Harness.Show().Contains("MainMenu"));
        Harness.Run("click Canvas/Menu/MainMenu/Multiplayer");
        // The multiplayer list has to load again after the server-ended session.
        Assert.True(Harness.Until(() => Harness.Show("Canvas/Menu/Multiplayer").Contains("Loopback Arena")));
    }
}
