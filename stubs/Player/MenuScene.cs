// Stand-in for the engine's menu scene file: the objects and inspector values the main menu's code looks up, and the objects that persist across scenes.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class MenuScene
{
    public static void Build()
    {
        Obj<Userdata>("Userdata");
        var network = Obj<NetworkController>("NetworkController");
        // The server list URL comes from the GAME_SERVER_URL environment variable here, where a
        // Unity scene file holds a fixed serialized inspector value.
        network.serverListUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/mm/";
        Obj<UnityMainThreadDispatcher>("MainThreadDispatcher");
        var scenes = Obj<CustomSceneManager>("SceneManager");
        scenes.loadingScreen = Obj("LoadingScreen", scenes.transform, false);
        Text("Text", scenes.loadingScreen.transform, "Loading...");
        Obj<CardManager>("CardManager");

        var canvas = Obj<CanvasScaler>("Canvas");
        canvas.referenceResolution = new Vector2(1280, 720);
        var menu = Obj<MainMenuController>("Menu", canvas.transform);
        menu.nonSteamProfileImage = Blank("profile");
        menu.phoneProfileImage = Blank("phone profile");

        var main = Obj("MainMenu", menu.transform).transform;
        menu.mainMenuPanel = main;
        Text("Title", main, "Main Menu");
        menu.username_field = Input("Username", main);
        menu.username_field.onEndEdit.AddPersistentListener(menu, "setUsername", menu.username_field);
        menu.logged_in_text = Text("LoggedIn", main);
        menu.profileImage = Image("Profile", main);
        menu.accountLinked = Text("AccountLinked", main, "Account linked").transform;
        menu.accountUnlinked = Text("AccountUnlinked", main, "Account not linked").transform;
        Tip(Button("Multiplayer", main, "Multiplayer", menu, "showMutliplayerPanel"), "Play against others on a server");
        Tip(Button("Singleplayer", main, "Singleplayer", menu, "GotoSinglePlayer"), "Play the campaigns");
        Button("MapEditor", main, "Map Editor", menu, "GotoMapEditor");
        // This button and the volume sliders call the objects kept across scenes: on a return to the
        // menu, this scene's Userdata and scene manager are duplicates that destroy themselves.
        Button("Development", main, "Development").onClick.AddListener(() => CustomSceneManager.LoadScene("development", true, true));

        var multiplayer = Obj("Multiplayer", menu.transform).transform;
        menu.multiplayerPanel = multiplayer;
        menu.multiplayerServerFilter = Input("Filter", multiplayer);
        menu.multiplayerServerFilter.onValueChanged.AddPersistentListener(menu, "filterServerList");
        menu.searchIndicator = Text("Searching", multiplayer, "Searching...").transform;
        menu.searchIndicator.gameObject.SetActive(false);
        Button("Refresh", multiplayer, "Refresh", menu, "RefreshServerList");
        menu.multiplayerPanelLoadingIndicator = Text("LoadingServers", multiplayer, "Loading servers...").transform;
        menu.multiplayerPanelLoadingIndicator.gameObject.SetActive(false);
        menu.serverlistPanel = Obj("Servers", multiplayer).transform;
        menu.serverStats = Text("ServerStats", multiplayer);
        menu.noServerFound = Text("NoServerFound", multiplayer, "No server found.").transform;
        menu.noServerFound.gameObject.SetActive(false);
        Button("Host", multiplayer, "Host a game", menu, "toggleHostPanel");
        var host = Obj("HostPanel", multiplayer).transform;
        menu.host_panel = host;
        menu.host_server_input = Input("Password", host);
        Button("Create", host, "Create server", menu, "HostServer");
        var join = Obj("PasswordPanel", multiplayer).transform;
        menu.join_password_panel = join;
        menu.join_server_input = Input("Password", join);
        Button("Join", join, "Join", menu, "doJoinWithPassword");
        Button("Close", join, "Close", menu, "closeJoinPanel");
        Button("Back", multiplayer, "Back", menu, "showPanel", main);

        var settings = Obj("Settings", menu.transform).transform;
        var music = Slider("MusicVolume", settings, 0, 1, 1);
        music.onValueChanged.AddListener(_ => Userdata.current.setMusicVolume(music));
        var sound = Slider("SoundVolume", settings, 0, 1, 1);
        sound.onValueChanged.AddListener(_ => Userdata.current.setSoundVolume(sound));
        Button("Back", settings, "Back", menu, "showPanel", main);
        Button("Settings", main, "Settings", menu, "showPanel", settings);
        Button("Exit", main, "Exit", menu, "ExitApplication");

        menu.loadingPanel = Obj("Loading", menu.transform).transform;
        menu.loadingPanel_Text = Obj<TextMeshProUGUI>("Text", menu.loadingPanel);
        menu.errorPanel = Obj("Error", menu.transform, false).transform;
        Obj<TextMeshProUGUI>("Text", menu.errorPanel);
        Button("Close", menu.errorPanel, "Close", menu, "hideErrorPanel");
        menu.warningPanel = Obj("Warning", menu.transform, false).transform;
        Obj<TextMeshProUGUI>("Text", menu.warningPanel);
        Button("Close", menu.warningPanel, "Close", menu, "hideWarningPanel");

        var tooltip = Obj<Tooltip>("TooltipPanel", canvas.transform);
        Text("Text", tooltip.transform);

        var entry = Prefab<ServerEntry>("ServerEntry");
        Text("Servername", entry.transform);
        Text("Playeramount", entry.transform);
        Text("RequirePassword", entry.transform, "password");
        Button("JoinButton", entry.transform, "Join");
        menu.serverEntryPrefab = entry.gameObject;

        BuildPacks(menu);
    }

    static partial void BuildPacks(MainMenuController menu);

    static void Tip(Button button, string text)
    {
        button.gameObject.AddComponent<Tooltip>().text = text;
    }
}
