using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Campaign editing in the map editor, run from the mapeditor scene's definition as the player runs them.
public class CampaignEditorTests
{
    static MapEditorController Ed => MapEditorController.current;

    static PrevieLevelButton[] Points() { return Object.FindObjectsOfType<PrevieLevelButton>(); }

    /// <summary>
    /// The two mouse numbers become x and z, and points stand at y = 1, so a point placed with
    /// "mouse 1 1" is Point(1, 1). Single throws when there is no point or more than one point
    /// there, so a missing or doubled point fails the test.
    /// </summary>
    static PrevieLevelButton Point(float x, float z) { return Points().Single(p => p.transform.position == new Vector3(x, 1, z)); }

    // The editor (with maps/Arena.map on disk, else without a maps folder), then a new campaign of that name in the campaign tool.
    static void NewCampaign(string name = "Tour", bool arena = true)
    {
        Harness.Start();
        if (arena)
        {
            Directory.CreateDirectory("maps");
            // The target is in the folder that Harness.Start has just created, so it does not
            // exist yet; File.Copy would throw if it did.
            File.Copy("data/maps/default.map", "maps/Arena.map");
        }
        Harness.Run("click MainMenu/MapEditor", "click Menu/NewCampaign", "set CreateCampaignPanel/Name " + name, "click CreateCampaignPanel/Create");
        if (name.Length > 0)
            Harness.Run("click Tools/Campaign");
    }

    /// <summary>
    /// Returns the dropdown's option texts in order, so whole lists can be compared.
    /// </summary>
    static string[] Options(UnityEngine.UI.Dropdown d) { return d.options.Select(o => o.text).ToArray(); }

    [Fact]
    public void NewCampaignNeedsANameAndOpensOneWorldWithTheTerrainTool()
    {
        // This run has no name and no maps folder: the create panel must stay open and no campaign
        // may exist.
        NewCampaign("", arena: false);
        Assert.Null(Ed.campaignData);
        Assert.NotNull(GameObject.Find("Canvas/CreateCampaignPanel"));
        Harness.Run("set CreateCampaignPanel/Name Tour", "click CreateCampaignPanel/Create");
        Assert.Equal("World", Ed.campaignData.campaignWorlds.Single().WorldName);
        // A new campaign's heightmap is 60 x 45; later tests index its pixels as row * 60 +
        // column.
        Assert.Equal((60, 45), (Ed.detailedMap.heightmap.width, Ed.detailedMap.heightmap.height));
        Assert.Contains("InUse", Harness.Show("Tools/Terrain"));
        Assert.Contains("MapName  \"Tour\"", Harness.Show("Canvas"));
        Assert.Equal(new[] { "Knight Commander", "Stone Golem" }, Options(Ed.monsterSelect));
        // Default is the only map because this run made no maps folder.
        Assert.Equal(new[] { "Default" }, Options(Ed.mapSelect));
    }

    [Fact]
    public void ACampaignAfterAMapHoldsNoneOfTheMapsCells()
    {
        Harness.Start();
        // A 5 x 4 map exists first, so its cells are in the editor when the campaign replaces it;
        // two tools are opened afterwards to reach anything still listed.
        Harness.Run("click MainMenu/MapEditor", "click Menu/NewMap", "set CreatePanel/Width 5", "set CreatePanel/Height 4", "click CreatePanel/Create",
            "click Menu/NewCampaign", "set CreateCampaignPanel/Name Tour", "click CreateCampaignPanel/Create", "click Tools/Objects", "click Tools/Map");
        // The engine throws when a tool touches a destroyed cell, so none may stay listed.
        Assert.Empty(Ed.platforms);
    }

    [Fact]
    public void EachWorldKeepsItsTerrainObjectsPointsAndArrows()
    {
        NewCampaign();
        // In the first world this places a point at (5, 5) and moves the arrow from (0, 0) to (10,
        // 0). It also places a tree and holds the terrain tool at 0 0 for 0.2 s. Adding a world
        // named Two in the settings then shows that new world.
        Harness.Run("click CampaignToolPanel/ADD", "mouse 5 5 left", "click CampaignToolPanel/MOVE", "mouse 0 0 left", "mouse 10 0", "mouse 10 0 left",
            "click Tools/Objects", "click ObjectToolPanel/Tree", "mouse 3 3 left", "click Tools/Terrain", "mouse 0 0 left hold", "wait 0.2", "mouse 0 0 release",
            "click Menu/Settings", "click WorldsSettings/Header", "click Worlds/Add", "set WorldsSettings/Content/WorldName Two");
        Assert.Empty(Points());
        Assert.Null(GameObject.Find("Objects/Tree"));
        // Pixel 22 * 60 + 30 is row 22, column 30 of the 60-wide heightmap, the spot raised by the
        // hold. It is 0 in the new world and above 0 once World#1 is shown again.
        Assert.Equal(0, Ed.detailedMap.heightmap.GetPixels32()[22 * 60 + 30].r);
        // Two points are added in world Two before switching back, so the Single below also proves
        // that Two's points are hidden.
        Harness.Run("click Tools/Campaign", "click CampaignToolPanel/ADD", "mouse -5 -5 left", "mouse -6 -6 left", "click Worlds/Entries/World#1");
        Assert.Equal(new Vector3(5, 1, 5), Points().Single().transform.position);
        Assert.NotNull(GameObject.Find("Objects/Tree"));
        Assert.True(Ed.detailedMap.heightmap.GetPixels32()[22 * 60 + 30].r > 0);
        // The arrow keeps the x and z where MOVE dropped it, at height 0.2.
        Assert.Equal(new Vector3(10, 0.2f, 0), Ed.nextButton.position);
        Assert.Contains("WorldName  [input \"World\"]", Harness.Show("WorldsSettings"));
        Assert.Equal(new[] { "World", "Two" }, Ed.worldListEditor.elements);

        // Deleting a world before the shown one keeps the shown one; deleting the shown first world shows the next.
        Harness.Run("click Worlds/Entries/World#2", "click Worlds/Entries/World#1/Delete", "click Worlds/Add", "click Worlds/Entries/World#1");
        Assert.Equal(2, Points().Length);
        Harness.Run("click Worlds/Entries/World#1/Delete");
        Assert.Empty(Points());
        Assert.Equal(new[] { "World" }, Ed.campaignData.campaignWorlds.Select(w => w.WorldName));
        Harness.Run("click Menu/Save");
        // The saved file holds only the remaining world, with no points.
        Assert.Empty(CampaignData.FromJSON(File.ReadAllText("campaign/Tour.campaign")).campaignWorlds.Single().campaignPoints);
    }

    [Fact]
    public void LevelPointsAreAddedConfiguredJoinedMovedAndRemoved()
    {
        NewCampaign();
        // Points at (1, 1) and (4, 1) remain. The one at (-3, 1) is added with left and taken away
        // again with right, so the count is 2.
        Harness.Run("click CampaignToolPanel/ADD", "mouse 1 1 left", "mouse 4 1 left", "mouse -3 1 left", "mouse -3 1 right");
        Assert.Equal(2, Points().Length);
        // The first point gets branch index 1, monster index 1, map Arena and intelligence 3. The
        // second gets branch index 1 and level index 1.
        Harness.Run("click CampaignToolPanel/CONFIGURE", "mouse 1 1 left", "set LevelEditor/Branch 1", "set LevelEditor/Monster 1",
            "set LevelEditor/Map Arena", "set LevelEditor/Intelligence 3", "click LevelEditor/Save",
            "mouse 4 1 left", "set LevelEditor/Branch 1", "set LevelEditor/Level 1", "click LevelEditor/Save");
        var first = Point(1, 1);
        // Branch index 1 shows as "2", and with level "1" the point's level is "2.1". Monster
        // index 1 is Stone Golem, whose card id is 3.
        Assert.Equal(("2.1", 3, "Arena", 3), (first.level, first.display_card, first.mapname, first.intelligence));
        Assert.Contains("Monster  \"Stone Golem\"", Harness.Show("Levels"));
        // Clicking the point again refills every field of the level editor from it.
        Harness.Run("mouse 1 1 left");
        Assert.Equal(("2", "1", "Stone Golem", "3", "Arena"), (Ed.worldBranchSelect.captionText.text, Ed.branchLevelSelect.captionText.text,
            Ed.monsterSelect.options[Ed.monsterSelect.value].text, Ed.intelligenceField.text, Ed.mapSelect.captionText.text));
        // MOVE picks up the second point at (4, 1) and drops it at (6, 2).
        Harness.Run("click LevelEditor/Close", "click CampaignToolPanel/MOVE", "mouse 4 1 left", "mouse 6 2", "mouse 6 2 left");
        var second = Point(6, 2);
        // The second point's line runs from its new place to the first point at (1, 1, 1), so the
        // link follows the move. The first point draws no line of its own.
        Assert.Equal((new Vector3(6, 1, 2), new Vector3(1, 1, 1)), (second.line.GetPosition(0), second.line.GetPosition(1)));
        Assert.Equal(0, first.line.positionCount);
        Harness.Run("click CampaignToolPanel/REMOVE", "mouse 6 2 left");
        // REMOVE at (6, 2) leaves the same first object, not a copy.
        Assert.Same(first, Points().Single());
    }

    [Fact]
    public void LevelDeckAddsEachMonsterOnceAndRemovesWithoutBrokenCommas()
    {
        NewCampaign();
        // This adds Stone Golem (monster 1) x 2 and Knight Commander (monster 0) x 1, then Stone
        // Golem again with amount 1. The deck string is comma-separated cardId x amount, and the
        // repeat neither adds an entry nor changes the 2.
        Harness.Run("click CampaignToolPanel/ADD", "mouse 0 0 left", "click CampaignToolPanel/CONFIGURE", "mouse 0 0 left", "click LevelEditor/Deck",
            "set DeckEditor/Monster 1", "set DeckEditor/Amount 2", "click DeckEditor/Add", "set DeckEditor/Monster 0", "set DeckEditor/Amount 1", "click DeckEditor/Add",
            "set DeckEditor/Monster 1", "click DeckEditor/Add");
        var point = Points().Single();
        Assert.Equal("3x2,0x1", point.cards);
        Assert.Contains("Name  \"Stone Golem x 2\"", Harness.Show("DeckEditor/Cards"));
        // A loaded deck may hold more cards; removing the middle one keeps one comma.
        point.cards = "1x1,3x2,0x1";
        // Deck is clicked again so that the editor lists the cards just set. Entry #2 is "3x2".
        // The unnumbered entry is the first one, as the following results show, so the string
        // shrinks to "0x1" and then to "".
        Harness.Run("click LevelEditor/Deck", "click DeckEditor/Cards/CardEntry(Clone)#2/Remove");
        Assert.Equal("1x1,0x1", point.cards);
        Harness.Run("click DeckEditor/Cards/CardEntry(Clone)/Remove");
        Assert.Equal("0x1", point.cards);
        Harness.Run("click DeckEditor/Cards/CardEntry(Clone)/Remove");
        Assert.Equal("", point.cards);
    }

    [Fact]
    public void ChosenPngBecomesTheCampaignImage()
    {
        NewCampaign();
        // A 3 x 2 PNG and a text file are written in the working folder. The chooser refuses the
        // text file by name and takes the PNG.
        File.WriteAllBytes("pic.png", new Texture2D(3, 2).EncodeToPNG());
        File.WriteAllText("notes.txt", "no image");
        string said = Harness.Run("click Menu/Settings", "click CampaignSettings/Header", "click CampaignSettings/Content/ChooseImage", "choose notes.txt", "choose pic.png");
        Assert.Contains("not accepted: notes.txt", said);
        Assert.Equal((3, 2), (Ed.campaignData.CampaignImage.width, Ed.campaignData.CampaignImage.height));
        // The preview sprite uses the very texture that the campaign holds.
        Assert.Same(Ed.campaignData.CampaignImage, Ed.campaignPreviewImage.sprite.texture);
    }

    [Fact]
    public void SavedCampaignEmbedsItsMapsLoadsBackAndPlaysInSingleplayer()
    {
        var server = Harness.Server();
        NewCampaign();
        // The point at (2, 2) uses Arena and intelligence 4. Pressing Add in the deck editor with
        // the default choices gives "0x1".
        Harness.Run("click CampaignToolPanel/ADD", "mouse 2 2 left", "click CampaignToolPanel/CONFIGURE", "mouse 2 2 left", "set LevelEditor/Map Arena",
            "set LevelEditor/Intelligence 4", "click LevelEditor/Deck", "click DeckEditor/Add", "click LevelEditor/Save", "click Menu/Save");
        // Arena.map is deleted, so the loaded campaign can only get that map from its own saved
        // file.
        File.Delete("maps/Arena.map");

        // sameFolder keeps the saved campaign for the new scene.
        Harness.Start("menu", sameFolder: true);
        Harness.Run("click MainMenu/MapEditor", "click Menu/Load", "wait 0.1");
        Assert.Contains("Title  \"Tour\"", Harness.Show("Campaigns"));
        Harness.Run("click Campaigns/CampaignEntry(Clone)/Load", "wait 0.1");
        var point = Points().Single();
        Assert.Equal((new Vector3(2, 1, 2), "1.1", 0, "Arena", 4, "0x1"), (point.transform.position, point.level, point.display_card, point.mapname, point.intelligence, point.cards));
        // Arena is offered even though its file is gone, because it comes from the campaign.
        Assert.Contains("Arena", Options(Ed.mapSelect));

        Harness.Start("menu", sameFolder: true);
        // This is called after Start because it sets the port on the NetworkController that the
        // loaded scene holds.
        Harness.UseMasterServer();
        Harness.Run("click MainMenu/Singleplayer");
        Assert.True(Harness.Until(() => Harness.Show("Canvas").Contains(" %")));
        Harness.Run("click CustomTab");
        Assert.Contains("Title  \"Tour\"", Harness.Show("CustomCampaigns"));
        Harness.Run("click CustomCampaigns/Viewport/Content/CampaignEntry(Clone)", "click Levels/LevelButton(Clone)", "click Enemy/Play");
        Assert.True(Harness.Until(() => SceneManager.GetActiveScene().name == "game"));
        Assert.True(Harness.ServerSaw("CreateCustomSingleplayerServerPacket {\"cards\":\"0x1\",\"level\":\"1.1\",\"boss_monster\":0,\"map\":\"{\\n  \\\"map_version\\\": 1,"));
        Assert.True(Harness.ServerSaw("\"intelligence\":4}"));
    }
}
