// Stand-in for the engine's MapEditor scene file: the objects and inspector values its code looks up.
using UnityEngine;
using UnityEngine.UI;
using static Kit;
using static Protocol;

public static class MapEditorScene
{
    public static void Build()
    {
        Obj<CardManager>("CardManager");
        var camera = Obj<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 30, 0);
        var sky = camera.gameObject.AddComponent<Skybox>();

        var ed = Obj<MapEditorController>("MapEditor");
        ed.mapHolder = Obj("Map").transform;
        var objects = Obj<MapObjects>("Objects");
        objects.prefabs = DetailPrefabs.Make();
        objects.skyboxes = new[] { Material("Day", Color.white), Material("Dusk", Color.white), Material("Night", Color.white) };
        sky.material = objects.skyboxes[1];
        ed.mapObjectParent = objects.transform;
        ed.detailedMap = Obj<LowPolyEditor>("Terrain");
        ed.detailedMap.gameObject.AddComponent<BoxCollider>();
        ed.detailedMap.marker = Obj("Marker", ed.detailedMap.transform).transform;
        ed.borderPreview = Obj("BorderPreview").transform;
        ed.levelButtonsParent = Obj("Levels").transform;
        ed.levelSelectionBuildPreview = Obj("LevelPreview", null, false).transform;
        ed.nextButton = Arrow("Next");
        ed.previousButton = Arrow("Previous");

        var platform = Prefab<EditorPlatform>("Platform");
        platform.gameObject.AddComponent<MeshRenderer>();
        platform.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.2f, 1);
        ed.platformPrefab = platform.gameObject;
        ed.crownObject = Prefab("Crown");
        ed.flagObject = Prefab<SpriteRenderer>("Flag").gameObject;
        ed.emptyField = Material("Empty", Color.gray);
        ed.playerBase = Material("Base", Color.white);
        ed.buildField = Material("Build", Color.white);
        ed.decoField = Material("Deco", Color.white);
        ed.team_colors = new[] { Color.red, Color.blue, Color.green, new Color(1, 0.9f, 0) };

        var point = Prefab<PrevieLevelButton>("LevelPoint");
        point.gameObject.AddComponent<BoxCollider>();
        point.line = point.gameObject.AddComponent<LineRenderer>();
        point.levelText = Obj<TextMesh>("Level", point.transform);
        point.monsterText = Obj<TextMesh>("Monster", point.transform);
        ed.levelSelectionButton = point.gameObject;

        var ui = Obj("Canvas").transform;
        ed.mapNameDisplay = Text("MapName", ui);
        ed.errorText = Text("Error", ui);
        ed.successText = Text("Success", ui);

        var menu = Obj("Menu", ui).transform;
        Button("NewMap", menu, "New map", ed, "showCreatePanel", false);
        Button("NewCampaign", menu, "New campaign", ed, "showCreateCampaignPanel");
        Button("Load", menu, "Load", ed, "showLoadingPanel");
        ed.SaveButton = Button("Save", menu, "Save", ed, "saveMap", false);
        Button("Share", menu, "Share", ed, "showSharePanel");
        var settings = Obj("SettingsPanel", ui, false).transform;
        ed.mapSettingsButton = Button("Settings", menu, "Settings", ed, "enableTransform", settings).transform;
        Button("Pause", menu, "Pause", ed, "togglePausePanel");

        var tools = Obj("Tools", ui).transform;
        ed.mapTool = Tool("Map", tools, ed, "useMapTool");
        ed.terrainTool = Tool("Terrain", tools, ed, "useTerrainTool");
        ed.objectTool = Tool("Objects", tools, ed, "useObjectTool");
        ed.campaignTool = Tool("Campaign", tools, ed, "useCampaignTool");
        Button("NextTool", tools, "Next tool", ed, "SelectNextTool");

        var create = ed.createPanel = Obj("CreatePanel", ui).transform;
        ed.mapNameField = Input("Name", create);
        ed.widthSlider = Slider("Width", create, 3, 61, 21);
        ed.heightSlider = Slider("Height", create, 3, 61, 21);
        ed.borderSlider = Slider("Border", create, 0, 20, 10);
        foreach (var s in new[] { ed.widthSlider, ed.heightSlider, ed.borderSlider })
            s.onValueChanged.AddPersistentListener(ed, "updatedCreateMapValues");
        Button("Create", create, "Create", ed, "makeNewMap");
        Button("Cancel", create, "Cancel", ed, "hideCreatePanel");

        ed.MapSettingsBox = Box("MapSettings", settings, out var box);
        ed.editMapNameField = Input("Name", box);
        ed.EnergySettingsBox = Box("EnergySettings", settings, out box);
        ed.maxEnergy = Input("MaxEnergy", box);
        ed.energyPerRound = Input("EnergyPerRound", box);
        ed.BuildSettingsBox = Box("BuildSettings", settings, out box);
        ed.maxBuildCredits = Input("MaxBuildCredits", box);
        var numberEntry = Prefab<Button>("Entry");
        Input("Value", numberEntry.transform);
        Button("Delete", numberEntry.transform, "Delete");
        ed.buildCreditsPerRound = List("BuildCreditsPerRound", box, numberEntry.gameObject, "1");
        ed.maxSpawnGems = Slider("MaxSpawnGems", box, 0, 20, 10);
        ed.CardSettingsBox = Box("CardSettings", settings, out box);
        ed.cardStartAmount = Input("CardStartAmount", box);
        ed.maxCardsInHand = Input("MaxCardsInHand", box);
        ed.drawCardsPerRound = List("DrawCardsPerRound", box, numberEntry.gameObject, "1");
        ed.EnvironmentSettingsBox = Box("EnvironmentSettings", settings, out box);
        ed.skyboxHighlighter = Obj<ActiveButtonHighlighter>("Skyboxes", box);
        for (int i = 0; i < objects.skyboxes.Length; i++)
            Button("Sky" + i, ed.skyboxHighlighter.transform, objects.skyboxes[i].name, ed, "setSkybox", i).interactable = i != 1;
        ed.CapaignSettingsBox = Box("CampaignSettings", settings, out box);
        ed.editCampaignNameField = Input("Name", box);
        ed.campaignPreviewImage = Image("Image", box);
        Button("ChooseImage", box, "Choose image", ed, "ShowCampaignImageDialog");
        ed.WorldsSettingsBox = Box("WorldsSettings", settings, out box);
        var worldEntry = Prefab<Button>("World");
        Text("Value", worldEntry.transform);
        Button("Delete", worldEntry.transform, "Delete");
        ed.worldListEditor = List("Worlds", box, worldEntry.gameObject, "World");
        ed.editWorldNameField = Input("WorldName", box);
        Button("Close", settings, "Close", ed, "disableTransform", settings);

        var load = ed.loadingPanel = Obj("LoadPanel", ui).transform;
        ed.mapEntryList = Obj("Maps", load).transform;
        ed.campaignEntryList = Obj("Campaigns", load).transform;
        ed.shareCode = Input("ShareCode", load);
        Button("Close", load, "Close", ed, "hideLoadingPanel");
        var mapEntry = Prefab<MapEntry>("MapEntry");
        mapEntry.mapTitle = Text("Title", mapEntry.transform);
        mapEntry.mapImage = Image("Preview", mapEntry.transform);
        Button("Load", mapEntry.transform, "Load");
        Button("Delete", mapEntry.transform, "Delete");
        ed.mapEntryToLoad = mapEntry.gameObject;
        var campaignEntry = Prefab<CampaignEntry>("CampaignEntry");
        campaignEntry.campaignTitle = Text("Title", campaignEntry.transform);
        campaignEntry.campaignImage = Image("Preview", campaignEntry.transform);
        Button("Load", campaignEntry.transform, "Load");
        Button("Delete", campaignEntry.transform, "Delete");
        ed.campaignEntryToLoad = campaignEntry.gameObject;

        ed.savingPanel = Dialog("SavePanel", ui, "A file with this name exists. Overwrite it?", "Overwrite", ed, "saveMap", true);
        Button("Cancel", ed.savingPanel, "Cancel", ed, "hideSavingPanel");
        ed.deletePanel = Dialog("DeletePanel", ui, "", "Delete", ed, "ConfirmDelete");
        Button("Cancel", ed.deletePanel, "Cancel", ed, "hideDeleteConfirmDialog");
        ed.newOverridePanel = Dialog("NewOverridePanel", ui, "Discard the unsaved changes?", "Discard", ed, "showCreatePanel", true);
        Button("Cancel", ed.newOverridePanel, "Cancel", ed, "hideNewConfirmDialog");
        ed.pausePanel = Dialog("PausePanel", ui, "Paused", "Resume", ed, "togglePausePanel");
        Button("MainMenu", ed.pausePanel, "Main menu", ed, "goToMainMenu");
        Button("Load", ed.pausePanel, "Load", ed, "showLoadConfirmDialog");
        ed.pausePanel.gameObject.SetActive(false);
        ed.overrideWithLoadPanel = Dialog("LoadOverridePanel", ui, "Unsaved changes are lost. Load anyway?", "Load", ed, "showLoadingPanel");
        ed.overrideWithLoadPanel.Find("Load").GetComponent<Button>().onClick.AddPersistentListener(ed, "hideLoadConfirmDialog");
        Button("Cancel", ed.overrideWithLoadPanel, "Cancel", ed, "hideLoadConfirmDialog");
        ed.overrideWithLoadPanel.gameObject.SetActive(false);

        var share = ed.sharePanel = Obj("SharePanel", ui).transform;
        ed.shareConfirm = Dialog("Confirm", share, "Share this map?", "Share", ed, "startShareMap");
        Button("Cancel", ed.shareConfirm, "Cancel", ed, "hideSharePanel");
        ed.shareInProgress = Text("InProgress", share, "Sharing...").transform;
        ed.shareCompleted = Obj("Completed", share).transform;
        Input("Code", ed.shareCompleted);
        Button("Close", ed.shareCompleted, "Close", ed, "hideSharePanel");

        ed.mapToolPanel = Obj("MapToolPanel", ui).transform;
        foreach (PlatformState state in System.Enum.GetValues(typeof(PlatformState)))
            if (state != PlatformState.UB)
                Button(state.ToString(), ed.mapToolPanel, state.ToString()).onClick.AddListener(() => ed.currentBuildState = state);

        var terrain = ed.terrainToolPanel = Obj("TerrainToolPanel", ui).transform;
        ed.sliderToolSize = Slider("Size", terrain, 1, 10, 1);
        ed.sliderToolStrength = Slider("Strength", terrain, 0, 1, 1, false);
        ed.sliderMaxHeight = Slider("MaxHeight", terrain, 0, 255, 255);
        foreach (int height in new[] { 64, 128, 255 })
            Button("MaxHeight" + height, terrain, height.ToString(), ed, "setMaxHeightSlider", height);
        foreach (var s in new[] { ed.sliderToolSize, ed.sliderToolStrength, ed.sliderMaxHeight })
            s.onValueChanged.AddPersistentListener(ed, "updateTool");
        ed.mapColorToggle = Toggle("KeepColors", terrain, true);
        ed.mapColorToggle.onValueChanged.AddPersistentListener(ed, "UpdateMapColorToggle");
        Box("MapColor", terrain, out box);
        ed.mapColorR = ColorSlider("R", box, ed, "UpdateMapColor");
        ed.mapColorG = ColorSlider("G", box, ed, "UpdateMapColor");
        ed.mapColorB = ColorSlider("B", box, ed, "UpdateMapColor");
        ed.mapColor = Image("Color", box);

        var objectTool = ed.objectToolPanel = Obj("ObjectToolPanel", ui).transform;
        foreach (var prefab in objects.prefabs)
            Button(prefab.name, objectTool, prefab.name).onClick.AddListener(() => objects.selected = prefab);
        ed.valueR = ColorSlider("R", objectTool, ed, "updateColor");
        ed.valueG = ColorSlider("G", objectTool, ed, "updateColor");
        ed.valueB = ColorSlider("B", objectTool, ed, "updateColor");
        ed.displayColor = Image("Color", objectTool);
        foreach (var (name, color) in new[] { ("Red", Color.red), ("Green", Color.green), ("Blue", Color.blue), ("White", Color.white) })
        {
            var swatch = Image(name, objectTool);
            swatch.color = color;
            swatch.gameObject.AddComponent<Button>().onClick.AddPersistentListener(ed, "updateColor", swatch);
        }

        ed.campaignToolPanel = Obj("CampaignToolPanel", ui).transform;
        foreach (var mode in System.Enum.GetValues(typeof(MapEditorController.CampaignBuildState)))
            Button(mode.ToString(), ed.campaignToolPanel, mode.ToString(), ed, "SetCampaignBuildState", (int)mode);

        var newCampaign = ed.createCampaignPanel = Obj("CreateCampaignPanel", ui, false).transform;
        ed.campaignName = Input("Name", newCampaign);
        Button("Create", newCampaign, "Create", ed, "makeNewCampaign");
        Button("Cancel", newCampaign, "Cancel", ed, "HideCreateCampaignPanel");

        var level = ed.editLevelPanel = Obj("LevelEditor", ui, false).transform;
        ed.worldBranchSelect = Dropdown("Branch", level, "1", "2", "3", "4", "5");
        ed.branchLevelSelect = Dropdown("Level", level, "1", "2", "3", "4", "5", "6", "7", "8", "9", "10");
        ed.monsterSelect = Dropdown("Monster", level);
        ed.intelligenceField = Input("Intelligence", level);
        ed.mapSelect = Dropdown("Map", level);
        Button("Save", level, "Save", ed, "SaveLevelEditor");
        Button("Deck", level, "Deck", ed, "ShowDeckEditor");
        Button("Close", level, "Close", ed, "CloseLevelEditor");

        var deck = ed.levelDeckEditorPanel = Obj("DeckEditor", ui, false).transform;
        ed.monsterForDeck = Dropdown("Monster", deck);
        ed.monsterForDeckAmount = Input("Amount", deck, "1");
        Button("Add", deck, "Add", ed, "AddCardToLevel");
        ed.levelDeckEditorCardPanel = Obj("Cards", deck).transform;
        Button("Close", deck, "Close", ed, "CloseDeckEditor");
        var card = Prefab<Image>("CardEntry");
        Text("Name", card.transform);
        Image("Monster", card.transform);
        Button("Remove", card.transform, "Remove");
        ed.levelCardEntry = card.gameObject;
    }

    static Transform Arrow(string name)
    {
        var arrow = Obj<MapButton>(name, null, false);
        arrow.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 1);
        return arrow.transform;
    }

    // A tool's button; its "InUse" mark is the object the editor shows while the tool is on.
    static Transform Tool(string name, Transform parent, MapEditorController ed, string method)
    {
        return Text("InUse", Button(name, parent, name, ed, method).transform, "in use").transform;
    }

    static CollapseBox Box(string name, Transform parent, out Transform content)
    {
        var box = Obj<CollapseBox>(name, parent);
        Button("Header", box.transform, name, box, "ToggleCollapsed");
        content = box.content = Obj("Content", box.transform).transform;
        return box;
    }

    static ListEditor List(string name, Transform parent, GameObject entry, string newItem)
    {
        var list = Obj<ListEditor>(name, parent);
        list.entryPrefab = entry;
        list.newItem = newItem;
        list.content = Obj("Entries", list.transform).transform;
        Button("Add", list.transform, "Add", list, "AddItem");
        return list;
    }

    static Transform Dialog(string name, Transform parent, string message, string ok, MapEditorController ed, string method, params object[] args)
    {
        var panel = Obj(name, parent).transform;
        Text("Message", panel, message);
        Button(ok, panel, ok, ed, method, args);
        return panel;
    }

    static Slider ColorSlider(string name, Transform parent, MapEditorController ed, string method)
    {
        var slider = Slider(name, parent, 0, 255, 255);
        slider.onValueChanged.AddPersistentListener(ed, method);
        return slider;
    }
}
