/*
 * Drives the map editor through Harness text commands (clicks, field sets and mouse actions on
 * grid coordinates) and checks the editor state, the saved files and the UI text that results.
 * Most tests start with NewMap, which starts the harness and creates a grid. Painting goes through
 * Paint, which picks a tool state button and then replays mouse actions. Saved maps are read back
 * from the maps folder as JSON through Saved and Field. Several tests reload a map through the
 * Load panel to check that it round-trips. The static helpers read MapEditorController.current, so
 * they only work once the editor is running.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Protocol;

// The map editor's map tools, run from the mapeditor scene's definition as the player runs them.
public class MapEditorTests
{
    /// <summary>
    /// The getter reads the current controller on every use, so after a load or a new map it
    /// returns whichever controller is current at that moment.
    /// </summary>
    static MapEditorController Ed => MapEditorController.current;

    /// <summary>
    /// As the first test checks, the 5 x 4 defaults with border 2 give 20 platforms centred on the
    /// origin and a 7 x 6 detailed map, which is the grid plus the border on each axis.
    /// </summary>
    static void NewMap(string name, int width = 5, int height = 4, int border = 2)
    {
        // The harness is started before any menu command, so the clicks that follow have a running
        // game to act on.
        Harness.Start();
        Harness.Run("click MainMenu/MapEditor", "click Menu/NewMap", "set CreatePanel/Width " + width, "set CreatePanel/Height " + height,
            "set CreatePanel/Border " + border, "set CreatePanel/Name " + name, "click CreatePanel/Create");
    }

    /// <summary>
    /// Matches on the exact world position with y at 0 and skips null entries. Single throws when
    /// no cell or more than one cell matches, so a test fails right here if the grid lacks that
    /// cell.
    /// </summary>
    static EditorPlatform Cell(int x, int z) { return Ed.platforms.Single(p => p != null && p.transform.position == new Vector3(x, 0, z)); }

    /// <summary>
    /// The state button is clicked first so the strokes use that state. Each stroke gets the "mouse
    /// " prefix, so "-2 -2 left" runs as "mouse -2 -2 left", and "hold" and "release" strokes drag
    /// across several cells.
    /// </summary>
    static void Paint(string state, params string[] mouse)
    {
        Harness.Run("click MapToolPanel/" + state);
        Harness.Run(mouse.Select(m => "mouse " + m).ToArray());
    }

    // Base cells and start points for two players: a click paints a cell, a second click on it makes it the start point.
    static void TwoPlayers()
    {
        // (-2,-2) and (2,1) are opposite corners of the default 5 x 4 grid, so the two bases never
        // overlap.
        Paint("P1B", "-2 -2 left", "-2 -2 left");
        Paint("P2B", "2 1 left", "2 1 left");
    }

    /// <summary>
    /// Reads maps/&lt;name&gt;.map relative to the working directory, the same path the tests check
    /// with File.Exists.
    /// </summary>
    static JSONObject Saved(string name) { return new JSONObject(File.ReadAllText("maps/" + name + ".map")); }

    /// <summary>
    /// Passes null as the fallback value.
    /// </summary>
    static string Field(JSONObject map, string key) { map.GetField(out string value, key, null); return value; }

    [Fact]
    public void NewMapLaysOutTheGridCentredAndOpensTheMapTool()
    {
        NewMap("Arena");
        // 5 x 4 = 20 cells. Centring puts x on -2..2 and z on -2..1, which the next two asserts
        // check.
        Assert.Equal(20, Ed.platforms.Count);
        Assert.Equal((-2f, 2f), (Ed.platforms.Min(p => p.transform.position.x), Ed.platforms.Max(p => p.transform.position.x)));
        Assert.Equal((-2f, 1f), (Ed.platforms.Min(p => p.transform.position.z), Ed.platforms.Max(p => p.transform.position.z)));
        Assert.Equal((7, 6), (Ed.detailedMap.width, Ed.detailedMap.length));
        Assert.Contains("MapName  \"Arena\"", Harness.Show("Canvas"));
        Assert.Contains("InUse", Harness.Show("Tools/Map"));
        Assert.NotNull(GameObject.Find("MapToolPanel"));
    }

    [Fact]
    public void PaintingSetsStatesStartPointsFlagsAndTheRightButtonErases()
    {
        NewMap("Paint");
        // The drag starts with a held button at (-2,-1), passes (-1,-1) and releases at (-1,-2),
        // so all three cells take the P1B state.
        Paint("P1B", "-2 -1 left hold", "-1 -1", "-1 -2 release");
        Assert.All(new[] { Cell(-2, -1), Cell(-1, -1), Cell(-1, -2) }, p => Assert.Equal(PlatformState.P1B, p.platformState));
        Assert.Equal(Color.red, Cell(-1, -1).GetComponent<MeshRenderer>().sharedMaterial.color);
        // A second left click on a painted cell makes only that cell the start point. The other
        // cells painted by the same drag stay plain base cells.
        Harness.Run("mouse -1 -1 left");
        Assert.True(Cell(-1, -1).isLeaderSpawn);
        Assert.False(Cell(-2, -1).isLeaderSpawn);
        // A start point adds exactly one child object to its platform.
        Assert.Single(Cell(-1, -1).transform.Cast<Transform>());
        Paint("C2", "0 0 left");
        Assert.Equal(Color.blue, Cell(0, 0).GetComponentInChildren<SpriteRenderer>().color);
        // The right button resets the cell to UB and removes its start point as well.
        Harness.Run("mouse -1 -1 right");
        Assert.Equal(PlatformState.UB, Cell(-1, -1).platformState);
        Assert.False(Cell(-1, -1).isLeaderSpawn);
    }

    [Fact]
    public void PaintingAnotherCellKeepsTheStartPoint()
    {
        NewMap("Spawn");
        // Clicking (1,1) after the start point was set on (0,0) paints (1,1) but leaves the start
        // point where it was.
        Paint("P1B", "0 0 left", "0 0 left", "1 1 left");
        Assert.Equal((true, false, PlatformState.P1B), (Cell(0, 0).isLeaderSpawn, Cell(1, 1).isLeaderSpawn, Cell(1, 1).platformState));
    }

    [Fact]
    public void SettingsAreSavedAndEmptyFieldsGetTheirDefaults()
    {
        NewMap("Rules");
        TwoPlayers();
        // Three Add clicks create three entries; Entry#2 is then set to 3 and Entry#1 is deleted,
        // and the list saves as "3,1".
        Harness.Run("click Menu/Settings", "click EnergySettings/Header", "set EnergySettings/Content/MaxEnergy 1500",
            "click BuildSettings/Header", "click BuildCreditsPerRound/Add", "click BuildCreditsPerRound/Add", "click BuildCreditsPerRound/Add",
            "set BuildCreditsPerRound/Entries/Entry#2/Value 3", "click BuildCreditsPerRound/Entries/Entry#1/Delete", "set BuildSettings/Content/MaxSpawnGems 4",
            "click EnvironmentSettings/Header", "click Skyboxes/Sky2", "click Menu/Save");
        var map = Saved("Rules");
        // Fields that were never set still save values: energy per round 200, one card drawn per
        // round and 6 cards at start. Choosing Sky2 saves the skybox as "2".
        Assert.Equal(("1500", "200", "3,1", "4", "1", "6", "2"), (Field(map, "max_energy"), Field(map, "energy_per_round"),
            Field(map, "build_credtis_per_round"), Field(map, "max_gem_credits"), Field(map, "draw_cards_per_round"), Field(map, "cards_at_start"), Field(map, "skybox")));
        // The chosen skybox button is disabled.
        Assert.Contains("Sky2  [button disabled]", Harness.Show("Skyboxes"));
        // These edits are made after saving, so loading the map must bring back the saved values.
        // The next assert checks the UI against the file, not against these edits.
        Harness.Run("set EnergySettings/Content/MaxEnergy 99", "set BuildSettings/Content/MaxSpawnGems 9", "click Skyboxes/Sky0",
            "click Menu/Load", "click Maps/MapEntry(Clone)/Load", "wait 0.1");
        Assert.Equal(("1500", "3,1", 4f, "Night"), (Ed.maxEnergy.text, string.Join(",", Ed.buildCreditsPerRound.elements), Ed.maxSpawnGems.value,
            Camera.main.GetComponent<Skybox>().material.name));
    }

    [Fact]
    public void SaveRefusesABaseWithoutStartPointAndASinglePlayer()
    {
        NewMap("Bad");
        // Player 1's base covers (0,0) and (0,1) with no start point yet.
        Paint("P1B", "0 0 left hold", "0 1 release");
        // Repainting (0,0) for player 2 leaves player 1 with only (0,1), still without a start
        // point.
        Paint("P2B", "0 0 left", "0 0 left");
        Paint("B", "1 1 left");
        Harness.Run("click Menu/Save");
        Assert.Contains("\"Please set a start point for player 1.\"", Harness.Show("Error"));
        // Erasing (0,1) removes player 1's last base cell. The check then moves on to the player
        // count, and the error changes.
        Harness.Run("mouse 0 1 right", "click Menu/Save");
        Assert.Contains("\"Please add at least 2 players.\"", Harness.Show("Error"));
        // Neither refused save writes a file.
        Assert.False(File.Exists("maps/Bad.map"));
        // Build fields are no base: with two players and their start points the map saves.
        Paint("P1B", "-2 -2 left", "-2 -2 left");
        Harness.Run("click Menu/Save");
        // Platforms are keyed "x,z", and a plain build cell is stored as its bare state name.
        Assert.Equal("B", Saved("Bad").GetField("platforms").GetField("1,1").str);
    }

    [Fact]
    public void SaveWritesJsonAsksBeforeOverwritingAndARenameMovesTheFile()
    {
        NewMap("Arena");
        TwoPlayers();
        Harness.Run("click Menu/Save");
        // A start point cell is stored as its state followed by a tab and 1.
        Assert.Equal("P1B\t1", Saved("Arena").GetField("platforms").GetField("-2,-2").str);
        // Saving again under an existing name opens SavePanel instead of writing straight away.
        Harness.Run("click Menu/Save");
        Assert.NotNull(GameObject.Find("SavePanel"));
        Harness.Run("click SavePanel/Overwrite");
        Assert.Contains("\"Arena has been saved!\"", Harness.Show("Success"));
        // Renaming in MapSettings and saving leaves only Arena2.map, so the old file is removed,
        // not copied.
        Harness.Run("click Menu/Settings", "click MapSettings/Header", "set MapSettings/Content/Name Arena2", "click Menu/Save");
        Assert.Equal(new[] { "Arena2.map" }, Directory.GetFiles("maps").Select(Path.GetFileName));
        // A new map is no rename: saving it keeps the other maps.
        Harness.Run("click Menu/NewMap", "set CreatePanel/Width 5", "set CreatePanel/Height 4", "set CreatePanel/Name Other", "click CreatePanel/Create");
        TwoPlayers();
        Harness.Run("click Menu/Save");
        // Sorted before comparing, since Directory.GetFiles does not guarantee any order.
        Assert.Equal(new[] { "Arena2.map", "Other.map" }, Directory.GetFiles("maps").Select(Path.GetFileName).OrderBy(f => f));
    }

    [Fact]
    public void LoadListsMapsAndCampaignsReadsOldMapsAndDeletesAfterAsking()
    {
        Harness.Start();
        Directory.CreateDirectory("maps");
        Directory.CreateDirectory("campaign");
        // A map in the tab-separated text format, one cell per line as "x,z", a state and an
        // optional 1 for a start point. Loading it must still work, and the asserts after the load
        // check (-1,0) as a start point.
        File.WriteAllText("maps/Old.map", "-1,0\tP1B\t1\n1,0\tP2B\t1\n0,3\tC\n");
        File.WriteAllText("campaign/Tour.campaign", new CampaignData("Grand Tour").GetJSON(false));
        Harness.Run("click MainMenu/MapEditor", "click Menu/Load", "wait 0.2");
        string shown = Harness.Show("LoadPanel");
        Assert.Contains("Title  \"Old\"", shown);
        Assert.Contains("Title  \"Grand Tour\"", shown);
        // Counts the preview images by splitting on the marker: one per listed entry, so two.
        Assert.Equal(2, shown.Split("Preview  (image").Length - 1);
        Harness.Run("click Maps/MapEntry(Clone)/Load", "wait 0.1");
        Assert.Equal(441, Ed.platforms.Count);
        Assert.True(Cell(-1, 0).isLeaderSpawn);
        Assert.Equal((PlatformState.P2B, PlatformState.C), (Cell(1, 0).platformState, Cell(0, 3).platformState));
        Assert.Contains("MapName  \"Old\"", Harness.Show("Canvas"));
        // Deleting a campaign goes through DeletePanel, and the file stays until Delete is
        // confirmed there.
        Harness.Run("click Menu/Load", "click Campaigns/CampaignEntry(Clone)/Delete");
        Assert.Contains("\"Do you really want to delete \"Tour\"?\"", Harness.Show("DeletePanel"));
        Harness.Run("click DeletePanel/Delete");
        Assert.False(File.Exists("campaign/Tour.campaign"));
    }

    [Fact]
    public void SharedMapGivesACodeThatLoadsItBack()
    {
        // The server is started before the editor so that Share has something to talk to.
        Harness.Server();
        NewMap("Shared");
        TwoPlayers();
        Harness.Run("click Menu/Share", "click SharePanel/Confirm/Share");
        Assert.True(Harness.Until(() => GameObject.Find("Canvas/SharePanel/Completed") != null));
        string code = GameObject.Find("Canvas/SharePanel/Completed/Code").GetComponent<UnityEngine.UI.InputField>().text;
        // The server logs the share code in lower case.
        Assert.True(Harness.ServerSaw("map shared as " + code.ToLower()));
        // Starting a new map over the current one opens NewOverridePanel. Discard and then Cancel
        // return to the editor, and the map is then loaded by typing the code and pressing Return.
        Harness.Run("click Menu/NewMap", "click NewOverridePanel/Discard", "click CreatePanel/Cancel", "click Menu/Load", "set LoadPanel/ShareCode " + code, "key Return");
        Assert.True(Harness.Until(() => Ed.mapNameDisplay.text == "Shared"));
        // A short wait after the name appears lets the cells load before (2,1), player 2's start
        // point from TwoPlayers, is checked.
        Harness.Run("wait 0.1");
        Assert.True(Cell(2, 1).isLeaderSpawn);
    }

    [Fact]
    public void TerrainToolRaisesLowersAndPaintsAndTheMapsLoadBack()
    {
        NewMap("Hills");
        TwoPlayers();
        Harness.Run("click Tools/Terrain", "set TerrainToolPanel/MaxHeight 100", "set TerrainToolPanel/Size 2", "set TerrainToolPanel/KeepColors off",
            "click MapColor/Header", "set MapColor/Content/G 0", "mouse 0 0 left hold", "wait 1", "mouse 0 0 release",
            "set TerrainToolPanel/Strength 0.5", "mouse 1 0 right");
        Color32[] heights = Ed.detailedMap.heightmap.GetPixels32(), colors = Ed.detailedMap.colormap.GetPixels32();
        // The 7 x 6 maps hold cell (x, z) at pixel (x + 3, z + 3); the brush reaches one cell around.
        Assert.Equal((100, 100, 0), (heights[3 * 7 + 2].r, heights[2 * 7 + 2].r, heights[0].r));
        // Pixel (4,3) is cell (1,0). The first stroke raised it as a neighbour, and the right
        // button at half strength then lowers it below 100.
        Assert.True(heights[3 * 7 + 4].r < 100);
        // Pixel (3,2) is cell (0,-1), inside the brush, so its green is 0. The corner keeps 255.
        Assert.Equal((0, 255), (colors[2 * 7 + 3].g, colors[0].g));
        Harness.Run("click Menu/Save", "click Menu/NewMap", "click Menu/Load", "click Maps/MapEntry(Clone)/Load", "wait 0.2");
        // After save and reload, both maps must match pixel for pixel.
        Assert.Equal(heights, Ed.detailedMap.heightmap.GetPixels32());
        Assert.Equal(colors, Ed.detailedMap.colormap.GetPixels32());
    }

    [Fact]
    public void ObjectToolPlacesMovesAndTurnsObjectsThatSaveAndLoadBack()
    {
        NewMap("Woods");
        TwoPlayers();
        // The tree goes to (1,1) with R at 0. The house is placed at (-1,0) with R at 255 and
        // clicked there again. E and a click at (0,-1) follow, and the asserts after the reload
        // find the house at (0,-1) turned 45 degrees.
        Harness.Run("click Tools/Objects", "click ObjectToolPanel/Tree", "set ObjectToolPanel/R 0", "mouse 1 1 left",
            "click ObjectToolPanel/House", "set ObjectToolPanel/R 255", "mouse -1 0 left", "mouse -1 0 left", "key E", "mouse 0 -1 left");
        Assert.Contains("Tree", Harness.Show("Objects"));
        Harness.Run("click Tools/Map");
        var tree = GameObject.Find("Objects/Tree").GetComponent<MeshRenderer>().sharedMaterial;
        // Under the map tool, placed objects fade to alpha 0.3. Switching back to the object tool
        // restores their full colour.
        Assert.Equal(0.3f, tree.color.a);
        Harness.Run("click Tools/Objects");
        // R at 0 with green and blue at full gives (0,1,1).
        Assert.Equal(new Color(0, 1, 1), tree.color);
        Harness.Run("click Menu/Save", "click Menu/NewMap", "click Menu/Load", "click Maps/MapEntry(Clone)/Load", "click Tools/Objects");
        var house = GameObject.Find("Objects/House").transform;
        // Objects sit 0.1 above the grid.
        Assert.Equal(new Vector3(0, 0.1f, -1), house.position);
        Assert.Equal(45, house.eulerAngles.y, 3);
        Assert.Equal(new Color(0, 1, 1), GameObject.Find("Objects/Tree").GetComponent<MapObject>().GetColor());
    }
}
