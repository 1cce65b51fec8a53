/*
 * Drives the singleplayer scene from the menu. Open starts a server, the game and the master
 * server, writes two custom campaigns derived from the default one, and waits for the default list
 * to show its completion. Tests then read campaign/progress.ini, the shown campaign, world and
 * level trees, the terrain and level lines, and the messages the server or master server logged.
 * Play clicks a campaign, a level and Play, and fails if any command's output contains "error".
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The singleplayer scene: campaign list with progress, worlds, playing levels, completion and cloud slots.
public class SingleplayerTests
{
    /// <summary>
    /// Paths to the first entry of each list. Appending #n selects the nth entry.
    /// </summary>
    const string Default = "Campaigns/DefaultCampaigns/Viewport/Content/CampaignEntry(Clone)";
    const string Custom = "Campaigns/CustomCampaigns/Viewport/Content/CampaignEntry(Clone)";

    /// <summary>
    /// Commands.Find reports a missing path by throwing ArgumentException, which this turns into
    /// false.
    /// </summary>
    static bool Active(string path) { try { Commands.Find(path); return true; } catch (System.ArgumentException) { return false; } }
    static string Scene() { return SceneManager.GetActiveScene().name; }
    /// <summary>
    /// Counts log lines containing text while holding ServerLog's lock, so the list does not change
    /// during the count under any writer that takes the same lock.
    /// </summary>
    static int Seen(string text) { lock (Harness.ServerLog) return Harness.ServerLog.Count(l => l.Contains(text)); }

    // A custom campaign as the editor saves it: the default one with level 1.2 on an embedded map and with a deck.
    static void WriteCustom(string name)
    {
        // Starting from the shipped default keeps its worlds and levels. Only the name and level
        // 1.2 change.
        var c = CampaignData.FromJSON(File.ReadAllText("data/campaigns/default.campaign"));
        c.CampaignName = name;
        var point = c.campaignWorlds[0].campaignPoints.Find(p => p.level == "1.2");
        (point.map, point.deck, point.intelligence) = ("arena", "1x2,4x1", 3);
        // The map's JSON is embedded in the campaign, so playing sends the map text rather than
        // just its name.
        c.campaignMaps.Add(new CampaignData.CampaignMap("arena", "{\"name\":\"arena\"}"));
        Directory.CreateDirectory("campaign");
        File.WriteAllText("campaign/" + name + ".campaign", c.GetJSON(true));
    }

    // Menu, then singleplayer with "My Tour" (no cloud slot) and "Cloud Tour" (slot 3 in the server's reply).
    static void Open(bool sameFolder = false)
    {
        Harness.Server();
        Harness.Start("menu", sameFolder);
        Harness.UseMasterServer();
        WriteCustom("My Tour");
        WriteCustom("Cloud Tour");
        // Both custom files exist before the scene opens, so the custom tab lists them.
        Harness.Run("click MainMenu/Singleplayer");
        // The entries fill in over a few frames.
        Assert.True(Harness.Until(() => Active("Canvas/" + Default) && Harness.Show(Default).Contains(" %")));
        // A few more frames let the remaining entries, such as the custom ones, finish after the
        // first shows its percentage.
        Harness.Frames(3);
    }

    // The custom list's entry of that title (listed in the folder's order).
    static string Entry(string title)
    {
        var entries = Commands.Find("CustomCampaigns/Viewport/Content").transform.Cast<Transform>().ToList();
        // The index is made 1-based to match the #n suffix: the third child gives #3. A title that
        // is absent gives #0.
        return Custom + "#" + (entries.FindIndex(t => t.GetComponent<SingleplayerCampaignEntry>().campaignTitle.text == title) + 1);
    }

    static void Play(string campaign, int level)
    {
        Assert.DoesNotContain("error", Harness.Run("click " + campaign, "click Levels/LevelButton(Clone)#" + level, "click Enemy/Play"));
    }

    [Fact]
    public void OpeningStoresTheProgressAndListsTheCampaigns()
    {
        // Opening fetches the cloud progress and writes it, with the local progress and the slot
        // mapping, into progress.ini.
        Open();
        string ini = File.ReadAllText("campaign/progress.ini");
        // Slot 3 is stored under its number in the cloud section, and the mapping ties Cloud Tour
        // to it.
        Assert.Contains("[cloud]\nold_kingdom=1.1 1.2\n3=1.1\n", ini);
        Assert.Contains("[local]\nCloud Tour=1.1\n", ini);
        Assert.Contains("[mapping]\nCloud Tour=3\n", ini);
        string shown = Harness.Show("Canvas/Campaigns");
        Assert.Contains("Title  \"The Old Kingdom\"", shown);
        // With two levels done the default reads 33 %, and Cloud Tour with one reads 16 %. So each
        // level counts for a sixth, rounded down: 1/6 gives 16.
        Assert.Contains("Completion  \"33 %\"", shown);
        Assert.Equal(new[] { Color.green, Color.gray }, GameObject.Find("Canvas/" + Default + "/Worlds").GetComponentsInChildren<Image>().Select(i => i.color));
        Assert.DoesNotContain("Tour", shown);

        Harness.Run("click CustomTab");
        shown = Harness.Show("Canvas/Campaigns");
        Assert.DoesNotContain("The Old Kingdom", shown);
        // My Tour has neither progress nor a slot, so it shows 0 % and offers Upload.
        Assert.Contains("Completion  \"0 %\"", Harness.Show(Entry("My Tour")));
        Assert.Contains("Upload  (image upload)", Harness.Show(Entry("My Tour")));
        Assert.Contains("Completion  \"16 %\"", Harness.Show(Entry("Cloud Tour")));
        Assert.Contains("InCloud  (image in cloud)", Harness.Show(Entry("Cloud Tour")));
    }

    [Fact]
    public void AFailedProgressRequestReturnsToTheMenu()
    {
        Harness.Start();
        NetworkController.current.serverListUrl = "http://127.0.0.1:1/mm/";
        Harness.Run("click MainMenu/Singleplayer");
        // A failed progress request sends the player back to the menu scene.
        Assert.True(Harness.Until(() => Scene() == "menu" && GameObject.Find("Canvas/Menu/MainMenu") != null));
    }

    [Fact]
    public void ChoosingACampaignShowsItsWorldsAndTheirLevels()
    {
        Open();
        Harness.Run("click " + Default);
        Assert.Contains("CampaignName  \"The Old Kingdom\"", Harness.Show("Canvas/CampaignName"));
        string worlds = Harness.Show("Canvas/Worlds");
        Assert.Contains("\"Green Valley\"", worlds);
        Assert.Contains("\"Dry Hills\"", worlds);
        string levels = Harness.Show("Levels");
        // Level 1.2 is marked done from the cloud progress. Level 1.3 has no Done line.
        Assert.Contains("Level  \"1.2\"\n    Monster  \"Fire Drake\"\n    Done  \"done\"", levels);
        Assert.Contains("Level  \"1.3\"\n    Monster  \"Stone Golem\"\n", levels);
        // Details holds the current world's decoration objects and is rebuilt per world: two here,
        // one in the second world.
        Assert.Equal(new[] { "Tree", "House" }, GameObject.Find("Details").transform.Cast<Transform>().Select(t => t.name));
        // Previous and Next appear only where a neighbouring world exists.
        Assert.True(Active("Canvas/Next") && !Active("Canvas/Previous"));

        // Each level is joined to the one before it; a first or unnumbered level has no line.
        var buttons = Object.FindObjectsOfType<LevelButton>().ToDictionary(b => b.level);
        // Both counts are zero, so neither the tutorial nor 1.1 draws a line.
        Assert.Equal(0, buttons["tutorial"].line.positionCount + buttons["1.1"].line.positionCount);
        Assert.Equal(buttons["1.1"].transform.position, buttons["1.2"].line.GetPosition(1));
        Assert.Equal(buttons["1.2"].transform.position, buttons["1.3"].line.GetPosition(1));

        var terrain = Object.FindObjectOfType<LowPolyTerrain>();
        var mesh = terrain.GetComponent<MeshFilter>().mesh;
        // 61 by 46 vertices match x from -30 to 30 (61 values) and z from -23 to 22 (46 values) at
        // one unit apart.
        Assert.Equal(61 * 46, mesh.vertices.Length);
        // Some vertex rises above 1, so the terrain is not flat.
        Assert.True(mesh.vertices.Max(v => v.y) > 1);
        // Centred like the editor's terrain, so the points and objects of both lie on the same ground.
        Assert.Equal((-30f, 30f, -23f, 22f), (mesh.vertices.Min(v => v.x), mesh.vertices.Max(v => v.x), mesh.vertices.Min(v => v.z), mesh.vertices.Max(v => v.z)));
        // The camera is centred in x and sits 0.5 units back in z, at its own height.
        Assert.Equal(new Vector3(0, Camera.main.transform.position.y, -0.5f), Camera.main.transform.position);

        Harness.Run("click Canvas/Next");
        Assert.Contains("Level  \"2.2\"", Harness.Show("Levels"));
        Assert.DoesNotContain("1.1", Harness.Show("Levels"));
        Assert.Equal("Rock", Assert.Single(GameObject.Find("Details").transform.Cast<Transform>()).name);
        Assert.True(!Active("Canvas/Next") && Active("Canvas/Previous"));
        // The first world's button jumps straight back to world 1.
        Harness.Run("click Canvas/Worlds/World(Clone)");
        Assert.Contains("Level  \"1.1\"", Harness.Show("Levels"));
    }

    [Fact]
    public void PlayingADefaultLevelAsksTheMasterServerAndOpensTheLobby()
    {
        Open();
        // Button #3 is level 1.2, after the tutorial and 1.1. Its enemy is shown before the game
        // scene loads.
        Play(Default, 3);
        Assert.Contains("Name  \"Fire Drake\"", Harness.Show("Enemy"));
        Assert.True(Harness.Until(() => Scene() == "game"));
        // A default level sends only the campaign identifier and the level.
        Assert.True(Harness.ServerSaw("master: CreateSingleplayerServerPacket {\"identifier\":\"old_kingdom\",\"level\":\"1.2\"}"));
        Assert.Contains("Lobby", Harness.Show("Canvas"));
    }

    [Fact]
    public void PlayingACustomLevelSendsItsDeckMapMonsterAndIntelligence()
    {
        Open();
        Harness.Run("click CustomTab");
        Play(Entry("My Tour"), 3);
        Assert.True(Harness.Until(() => Scene() == "game"));
        // A custom level sends its deck, level, monster number, embedded map JSON and intelligence
        // instead of a campaign identifier.
        Assert.True(Harness.ServerSaw("CreateCustomSingleplayerServerPacket {\"cards\":\"1x2,4x1\",\"level\":\"1.2\",\"boss_monster\":2,\"map\":\"{\\\"name\\\":\\\"arena\\\"}\",\"intelligence\":3}"));
    }

    [Fact]
    public void AFailedMasterServerShowsTheErrorAndTheTutorialNeedsNone()
    {
        Open();
        // Port 1 makes the master server connection fail, so the player stays in singleplayer.
        NetworkController.current.masterServerPort = 1;
        Play(Default, 3);
        Assert.True(Harness.Until(() => Active("Canvas/Menu/Error")));
        Assert.Contains("Connection to the master server failed.", Harness.Show("Canvas/Menu/Error"));
        Assert.Equal("singleplayer", Scene());

        // A master server name that does not resolve shows it too.
        NetworkController.current.masterServerIp = "master.invalid";
        // The panel is closed first, then the same level is played again.
        Harness.Run("click Canvas/Menu/Error/Close", "click Levels/LevelButton(Clone)#3", "click Enemy/Play");
        Assert.True(Harness.Until(() => Active("Canvas/Menu/Error")));

        // A custom level's master server answering without a port ends the loading.
        var master = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system choose a free port, which is then given to NetworkController.
        master.Start();
        (NetworkController.current.masterServerIp, NetworkController.current.masterServerPort) = ("127.0.0.1", ((IPEndPoint)master.LocalEndpoint).Port);
        Harness.Run("click ChangeCampaign", "click CustomTab");
        Play(Entry("My Tour"), 3);
        Assert.True(Harness.Until(() => master.Pending()));
        // The reply is plain text plus the packet end marker, without any port.
        master.AcceptTcpClient().GetStream().Write(Encoding.UTF8.GetBytes("busy" + TcpSocket.packet_end_indicator));
        // The loading screen closing shows the client stopped waiting on that reply.
        Assert.True(Harness.Until(() => !CustomSceneManager.current.loadingScreen.activeSelf));
        master.Stop();
        Harness.Run("click ChangeCampaign", "click DefaultTab", "click " + Default);

        // The tutorial is the first button. Equal counts of master: lines before and after show it
        // started without asking the master server.
        int asked = Seen("master:");
        Assert.DoesNotContain("error", Harness.Run("click Levels/LevelButton(Clone)", "click Enemy/Play"));
        Assert.True(Harness.Until(() => Scene() == "tutorial"));
        Assert.Equal(asked, Seen("master:"));
    }

    [Fact]
    public void ACompletedCustomLevelIsAddedOnceAndACloudSlotIsUpdated()
    {
        var server = Harness.Server();
        // Posts are counted before Open, so the later counts compare against the log as it stood.
        int posts = Seen("POST /mm/update_cloud_save.php");
        Open();
        Harness.Run("click CustomTab");
        Play(Entry("My Tour"), 3);
        Assert.True(Harness.Until(() => Scene() == "game"));
        Harness.Frames(5);
        // The completion packet is sent twice, yet 1.2 must be recorded once.
        server.SendLine("CustomCampaignCompletePacket {}");
        server.SendLine("CustomCampaignCompletePacket {}");
        Assert.True(Harness.Until(() => File.ReadAllText("campaign/progress.ini").Contains("My Tour=")));
        // A condition that never holds turns Until into a 0.3 second wait, letting both packets be
        // handled before the file is read.
        Harness.Until(() => false, 0.3f);
        // My Tour has no slot, so its progress stays local.
        Assert.Contains("My Tour=1.2\n", File.ReadAllText("campaign/progress.ini"));

        Open(true);
        Harness.Run("click CustomTab");
        Assert.Contains("Completion  \"16 %\"", Harness.Show(Entry("My Tour")));
        // No cloud update was posted for the campaign without a slot.
        Assert.Equal(posts, Seen("POST /mm/update_cloud_save.php"));

        Play(Entry("Cloud Tour"), 3);
        Assert.True(Harness.Until(() => Scene() == "game"));
        Harness.Frames(5);
        server.SendLine("CustomCampaignCompletePacket {}");
        server.SendLine("CustomCampaignCompletePacket {}");
        // Cloud Tour has slot 3, so two packets still give exactly one cloud update, and 1.2 is
        // added locally.
        Assert.True(Harness.Until(() => Seen("POST /mm/update_cloud_save.php") == posts + 1));
        Harness.Until(() => false, 0.3f);
        Assert.Equal(posts + 1, Seen("POST /mm/update_cloud_save.php"));
        Assert.Contains("Cloud Tour=1.1 1.2\n", File.ReadAllText("campaign/progress.ini"));
    }

    [Fact]
    public void TheCloudButtonAddsOrRemovesTheSlot()
    {
        Open();
        Harness.Run("click CustomTab");
        int posts = Seen("POST /mm/update_cloud_save.php");
        string mine = Entry("My Tour"), cloud = Entry("Cloud Tour");
        // The Cloud button gives My Tour a slot and then removes Cloud Tour's. Each change posts
        // one update, two in all.
        Harness.Run("click " + mine + "/Cloud");
        Assert.True(Harness.Until(() => Active(mine + "/Cloud/InCloud")));
        Assert.False(Active(mine + "/Cloud/Upload"));
        Harness.Run("click " + cloud + "/Cloud");
        Assert.True(Harness.Until(() => Active(cloud + "/Cloud/Upload")));
        Assert.False(Active(cloud + "/Cloud/InCloud"));
        Assert.Equal(posts + 2, Seen("POST /mm/update_cloud_save.php"));
    }
}
