/*
 * Keeps the player's hint overlays in step with the board. generateMap first works out each
 * platform's hasNeighbour from its four side cells, then redraws only the overlays that are
 * switched on. Three flags record which overlays are on: the show and spawn methods set them, and
 * the hide and delete methods clear them. buildPlatform, destroyPlatform and loadMapForPlayers
 * change the board and then call generateMap. The board itself is MapManager.current's layout, so
 * MapManager must have loaded a map first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the local player can do on the board: possible platforms, summon plates and moveable
/// units, each refreshed by generateMap while it is shown.
/// </summary>
public class MapController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the MapController that wakes last is the one in use.
    /// </summary>
    public static MapController current;

    public GameObject summonPlate;
    public GameObject moveableMarker;

    /// <summary>
    /// Only the four side cells count, not diagonals: a platform at (3,2) checks (4,2), (2,2),
    /// (3,3) and (3,1).
    /// </summary>
    static readonly Vector2[] sides = { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };
    List<GameObject> plates = new List<GameObject>();
    /// <summary>
    /// Record which overlays are switched on, so that generateMap redraws those and leaves hidden
    /// ones off.
    /// </summary>
    bool possibleShown, platesShown, moveableShown;

    void Awake()
    {
        current = this;
    }

    /// <summary>
    /// Gives MapManager.current.map_layout itself, so changes made through it change the manager's
    /// board.
    /// </summary>
    Dictionary<Vector2, Platform> layout { get { return MapManager.current.map_layout; } }

    /// <summary>
    /// The bases of players from playerAmount on are no bases in this game: hidden ground.
    /// </summary>
    public void loadMapForPlayers(int playerAmount)
    {
        // With 2 players, slots 2 and 3 are cleared; a playerAmount at or above the slot count
        // clears nothing.
        for (int i = playerAmount; i < MapManager.current.playerStarts.Length; i++)
        {
            PlayerStart start = MapManager.current.playerStarts[i];
            if (start == null)
                continue;
            start.setStartPlatformsVisibility(false);
            foreach (Platform platform in start.playerPlatforms)
                platform.isBuilt = platform.player_base = false;
        }
        generateMap();
    }

    public void generateMap()
    {
        // hasNeighbour is reset before the check, so a cell whose last built neighbour was
        // destroyed loses it.
        foreach (Platform platform in layout.Values)
        {
            platform.hasNeighbour = false;
            foreach (Vector2 side in sides)
                if (layout.TryGetValue(platform.position + side, out Platform next) && next.isBuilt)
                    platform.hasNeighbour = true;
        }
        if (possibleShown)
            showAllPossiblePlatforms();
        if (platesShown)
            spawnSummonPlates();
        if (moveableShown)
            showMoveableMonsters();
    }

    public void buildPlatform(Vector2 position)
    {
        // A position with no platform throws KeyNotFoundException, and generateMap is then not
        // reached.
        layout[position].isBuilt = true;
        layout[position].show();
        generateMap();
    }

    public void destroyPlatform(Vector2 position)
    {
        layout[position].isBuilt = false;
        layout[position].hide();
        generateMap();
    }

    public void showAllPossiblePlatforms()
    {
        possibleShown = true;
        // Built or unusable cells are left as they are; an unbuilt usable cell shows wired only
        // beside a built one.
        foreach (Platform platform in layout.Values)
            if (platform.useable && !platform.isBuilt)
            {
                if (platform.hasNeighbour)
                    platform.showWired();
                else
                    platform.hide();
            }
    }

    public void hideAllPossiblePlatforms()
    {
        possibleShown = false;
        foreach (Platform platform in layout.Values)
            if (platform.useable && !platform.isBuilt)
                platform.hide();
    }

    /// <summary>
    /// Marks the local player's base cells that no unit stands on.
    /// </summary>
    public void spawnSummonPlates()
    {
        // Clearing first keeps repeated generateMap calls from stacking plates; it also clears
        // platesShown, which is why the flag is set again on the next line.
        deleteSummonPlates();
        platesShown = true;
        int player = ClientController.current.player_num;
        // A player number with no base on this map gives no plates, but the overlay still counts
        // as shown.
        if (player < 0 || player >= MapManager.current.playerStarts.Length || MapManager.current.playerStarts[player] == null)
            return;
        foreach (Platform platform in MapManager.current.playerStarts[player].playerPlatforms)
            if (platform.isBuilt && PlayerUnit.getByPos(platform.position) == null)
                plates.Add(Instantiate(summonPlate, platform.transform));
    }

    public void deleteSummonPlates()
    {
        platesShown = false;
        foreach (GameObject plate in plates)
            Destroy(plate);
        plates.Clear();
    }

    /// <summary>
    /// Marks the local player's units that may move now (canMoveIn counts the turns until then).
    /// </summary>
    public void showMoveableMonsters()
    {
        // Old marks are removed by their UnitSelectionMarker component, so moveableMarker copies
        // go away only if they carry that component.
        hideMoveableMonsters();
        moveableShown = true;
        foreach (PlayerUnit unit in FindObjectsOfType<PlayerUnit>())
            if (unit.owning_player == ClientController.current.player_num && unit.canMoveIn == 0)
                Instantiate(moveableMarker, unit.transform);
    }

    public void hideMoveableMonsters()
    {
        moveableShown = false;
        // Destroys every UnitSelectionMarker in the scene, including any this class did not
        // create.
        foreach (UnitSelectionMarker marker in FindObjectsOfType<UnitSelectionMarker>())
            Destroy(marker.gameObject);
    }

    public void ClickedOnPlatform(Vector2 position)
    {
        NetworkController.current.gamesocket.Send(new ClickedOnPlatformPacket(position));
    }
}
