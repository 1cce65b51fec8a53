/*
 * Drives the menu scene through Harness. Each test starts the game and sends commands such as
 * click, set, key, hover and wait through Harness.Run. It then checks the text tree returned by
 * Harness.Show, the active scene, settings.ini in the working folder, or what the server saw.
 * Asynchronous results are polled with Harness.Until, whose bool each test asserts. Tests that
 * expect a server's reply call Harness.Server before Harness.Start.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main menu, run from the menu scene's definition as the player runs them.
public class MenuTests
{
    /// <summary>
    /// GameObject.Find only returns active objects, so a panel that exists but is inactive counts
    /// as absent here.
    /// </summary>
    static bool Active(string path) { return GameObject.Find(path) != null; }

    [Fact]
    public void StartShowsTheSavedNameAndAConfirmedNameIsStored()
    {
        // A start without a saved name shows "Unnamed" in the username input.
        Harness.Start();
        Assert.Contains("Username  [input \"Unnamed\"]", Harness.Show("MainMenu"));
        // Setting the field writes settings.ini at once, without any quit or scene change, as the
        // next check reads the file directly.
        Harness.Run("set MainMenu/Username Bob");
        Assert.Contains("username=Bob", File.ReadAllText("settings.ini"));
        // Restarting with sameFolder keeps settings.ini, so the menu reads back "Bob" instead of
        // the default.
        Harness.Start("menu", sameFolder: true);
        Assert.Contains("Username  [input \"Bob\"]", Harness.Show("MainMenu"));
    }

    [Fact]
    public void ServerListShowsEntriesAndTheFilterHidesOthers()
    {
        Harness.Server();
        Harness.Start();
        Harness.Run("click MainMenu/Multiplayer");
        // Waiting for the locked entry ensures the list request has finished before the counters
        // are read.
        Assert.True(Harness.Until(() => Harness.Show("Servers").Contains("Locked Loopback")));
        string shown = Harness.Show("Multiplayer");
        Assert.Contains("\"3 servers found\"", shown);
        Assert.Contains("\"1 / 4\"", shown);
        Assert.DoesNotContain("NoServerFound", shown);
        // The filter ignores case: "ARENA" still keeps "Loopback Arena". The Searching indicator
        // is active while the filter runs.
        Harness.Run("set Multiplayer/Filter ARENA");
        Assert.True(Active("Searching"));
        shown = Harness.Show("Servers");
        Assert.Contains("Loopback Arena", shown);
        Assert.DoesNotContain("Empty Loopback", shown);
        // Hidden entries are matched again: their ServerEntry is found although the entry is inactive.
        Harness.Run("set Multiplayer/Filter loop");
        Assert.Contains("Empty Loopback", Harness.Show("Servers"));
        // The Searching indicator hides itself within 0.6 seconds without further input.
        Harness.Run("wait 0.6");
        Assert.False(Active("Searching"));
    }

    [Fact]
    public void FailedServerListIsEmptyWithTheNotice()
    {
        Harness.Start();
        // Nothing answers on port 1 of loopback, so the list request fails and the menu falls back
        // to zero entries and the NoServerFound notice.
        NetworkController.current.serverListUrl = "http://127.0.0.1:1/mm/";
        Harness.Run("click MainMenu/Multiplayer");
        Assert.True(Harness.Until(() => Active("NoServerFound")));
        Assert.Contains("\"0 servers found\"", Harness.Show("Multiplayer"));
    }

    [Fact]
    public void HostingWithoutAMasterServerShowsTheErrorWhichHidesItself()
    {
        Harness.Start();
        // With master server port 1, Create cannot connect and raises the error panel.
        NetworkController.current.masterServerPort = 1;
        Harness.Run("click MainMenu/Multiplayer", "click Multiplayer/Host", "click HostPanel/Create");
        Assert.True(Harness.Until(() => Active("Canvas/Menu/Error")));
        Assert.Contains("Connection to the master server failed.", Harness.Show("Canvas/Menu/Error"));
        // The error panel closes itself within 15.5 seconds, with no click.
        Harness.Run("wait 15.5");
        Assert.False(Active("Canvas/Menu/Error"));
    }

    [Fact]
    public void HostingWithAPasswordJoinsAndOthersNeedThatPassword()
    {
        var server = Harness.Server();
        Harness.Start();
        Harness.UseMasterServer();
        // Pressing Return in the password field submits the host panel just as Create would.
        Harness.Run("click MainMenu/Multiplayer", "click Multiplayer/Host", "set HostPanel/Password secret", "key Return");
        Assert.True(Harness.Until(() => SceneManager.GetActiveScene().name == "game"));
        // The server receives the password as this fixed encoded string, not as the typed word.
        Assert.True(Harness.ServerSaw("\"password\":\"5eb65d433a752f20d1da4eb86c784c8a\""));

        // A second start plays another client, which lists the same server as a locked entry.
        Harness.Start();
        Harness.Run("click MainMenu/Multiplayer");
        Assert.True(Harness.Until(() => Harness.Show("Servers").Contains("Locked Loopback")));
        // PasswordJoin opens the password panel for that address and port directly.
        MainMenuController.current.PasswordJoin("127.0.0.1", server.gamePort);
        Harness.Run("set PasswordPanel/Password wrong", "click PasswordPanel/Join");
        Assert.True(Harness.Until(() => Active("Canvas/Menu/Error")));
        Assert.Contains("Wrong password", Harness.Show("Canvas/Menu/Error"));
        Harness.Run("set PasswordPanel/Password secret", "click PasswordPanel/Join");
        server.password = "";
        Assert.True(Harness.Until(() => SceneManager.GetActiveScene().name == "game"));
    }

    [Fact]
    public void MenuButtonsOpenTheirScenes()
    {
        // Each entry starts afresh, since every command leaves the menu scene. The Backslash key
        // leads to the development scene.
        foreach (var (command, scene) in new[] { ("click MainMenu/Singleplayer", "singleplayer"), ("click MainMenu/MapEditor", "mapeditor"), ("key Backslash", "development") })
        {
            Harness.Start();
            Harness.Run(command);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
        Harness.Start();
        Harness.Run("click MainMenu/Exit");
        // Exit only sets Runtime.QuitRequested, which the test reads instead of ending the
        // process.
        Assert.True(Runtime.QuitRequested);
    }

    [Fact]
    public void VolumesAreSavedOnQuit()
    {
        Harness.Start();
        // A visit to the map editor and back through its pause menu comes before the settings are
        // opened.
        Harness.Run("click MainMenu/MapEditor", "click Pause", "click MainMenu");
        Harness.Run("click MainMenu/Settings", "set Settings/MusicVolume 0");
        // The slider updates Userdata at once. settings.ini receives the volume only once
        // Runtime.Shutdown runs, after a further scene change.
        Assert.Equal(0, Userdata.current.volume_music);
        Harness.Run("click Settings/Back", "click MainMenu/Development");
        Assert.Equal("development", SceneManager.GetActiveScene().name);
        Runtime.Shutdown();
        Assert.Contains("volume_music=0", File.ReadAllText("settings.ini"));
    }

    [Fact]
    public void HoveringShowsTheTooltipAfterADelay()
    {
        Harness.Start();
        // The tooltip is still hidden 0.2 seconds into hovering and shown by 0.4, so its delay
        // lies between the two.
        Harness.Run("hover MainMenu/Multiplayer", "wait 0.2");
        Assert.False(Active("Canvas/TooltipPanel"));
        Harness.Run("wait 0.2");
        Assert.Contains("Play against others on a server", Harness.Show("Canvas/TooltipPanel"));
        // Leaving the button hides the tooltip at once, with no wait.
        Harness.Run("leave MainMenu/Multiplayer");
        Assert.False(Active("Canvas/TooltipPanel"));
    }
}
