// Stand-in for the engine's Singleplayer scene file: the objects and inspector values its code looks up.
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static class SingleplayerScene
{
    public static void Build()
    {
        Obj<CardManager>("CardManager");
        Obj<MapObjects>("MapObjects").prefabs = DetailPrefabs.Make();

        var camera = Obj<Camera>("Main Camera");
        camera.tag = "MainCamera";
        var view = camera.gameObject.AddComponent<LevelSelectCamera>();

        var terrain = Obj<LowPolyTerrain>("Terrain");
        terrain.gameObject.AddComponent<MeshFilter>();
        var connector = Obj<ButtonConnector>("Connector");
        connector.mark = Obj("Selected", connector.transform, false).transform;

        var manager = Obj<SingleplayerManager>("SingleplayerManager");
        manager.terrain = terrain;
        manager.LevelParent = Obj("Levels").transform;
        manager.DetailsParent = Obj("Details").transform;
        // The campaign text is read from disk each time the scene is built, where Unity serializes
        // a TextAsset's text with the project's assets.
        manager.defaultCampaigns = new[] { new SingleplayerManager.DefaultCampaignEntry { campaignFile = new TextAsset(File.ReadAllText("data/campaigns/default.campaign")), identifier = "old_kingdom" } };

        var canvas = Obj("Canvas").transform;
        manager.nextButton = Button("Next", canvas, ">", manager, "NextWorld").transform;
        manager.previousButton = Button("Previous", canvas, "<", manager, "PreviousWorld").transform;
        manager.campaignName = Text("CampaignName", canvas);
        manager.worldSelectorParent = Obj("Worlds", canvas).transform;
        manager.changeCampaignButton = Button("ChangeCampaign", canvas, "Change campaign", manager, "ShowCampaignPanel").transform;

        var campaigns = Obj("Campaigns", canvas).transform;
        manager.campaignPanel = campaigns;
        Button("DefaultTab", campaigns, "Campaigns", manager, "ShowDefaultCampaigns");
        Button("CustomTab", campaigns, "Custom campaigns", manager, "ShowCustomCampaigns");
        manager.defaultCampaignHolder = Obj("Content", Obj("Viewport", Obj("DefaultCampaigns", campaigns).transform).transform).transform;
        manager.customCampaignHolder = Obj("Content", Obj("Viewport", Obj("CustomCampaigns", campaigns).transform).transform).transform;

        view.enemyPanel = Obj("Enemy", canvas, false).transform;
        view.enemyName = Text("Name", view.enemyPanel);
        view.enemyImage = Image("Image", view.enemyPanel);
        Button("Play", view.enemyPanel, "Play", view, "play");
        Button("Close", view.enemyPanel, "Close", view, "closeEnemy");

        // Shows the master server's error.
        var menu = Obj<MainMenuController>("Menu", canvas);
        var account = Obj("Account", menu.transform, false).transform;
        menu.username_field = Input("Username", account);
        menu.join_server_input = Input("JoinPassword", account);
        menu.host_server_input = Input("HostPassword", account);
        menu.logged_in_text = Text("LoggedIn", account);
        menu.profileImage = Image("Profile", account);
        menu.accountLinked = menu.accountUnlinked = menu.host_panel = menu.join_password_panel = account;
        menu.mainMenuPanel = Obj("Main", menu.transform).transform;
        menu.loadingPanel = Obj("Loading", menu.transform).transform;
        menu.errorPanel = Obj("Error", menu.transform, false).transform;
        Obj<TextMeshProUGUI>("Text", menu.errorPanel);
        Button("Close", menu.errorPanel, "Close", menu, "hideErrorPanel");

        var entry = Prefab<SingleplayerCampaignEntry>("CampaignEntry");
        entry.gameObject.AddComponent<Button>();
        entry.campaignImage = Image("Image", entry.transform);
        entry.campaignTitle = Text("Title", entry.transform);
        entry.completionPercentage = Text("Completion", entry.transform);
        entry.levelCompletionParent = Obj<GridLayoutGroup>("Worlds", entry.transform).transform;
        entry.worldImage = Blank("world");
        entry.completedColor = Color.green;
        entry.incompleteColor = Color.gray;
        entry.cloudButton = Button("Cloud", entry.transform, null, entry, "ToggleUploadState");
        entry.upInCloud = Image("InCloud", entry.cloudButton.transform, Blank("in cloud"));
        entry.uploadToCloud = Image("Upload", entry.cloudButton.transform, Blank("upload"));
        manager.campaignEntry = entry.gameObject;

        var level = Prefab<LevelButton>("LevelButton");
        level.levelText = Obj<TextMesh>("Level", level.transform);
        level.monsterText = Obj<TextMesh>("Monster", level.transform);
        level.completedMark = Obj<TextMesh>("Done", level.transform).gameObject;
        level.completedMark.GetComponent<TextMesh>().text = "done";
        level.line = level.gameObject.AddComponent<LineRenderer>();
        manager.levelButton = level.gameObject;

        var world = Prefab<Button>("World");
        Text("Text", world.transform);
        manager.worldSelector = world.gameObject;
    }
}
