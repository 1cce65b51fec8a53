using UnityEngine;

public class MapController : MonoBehaviour
{
    public static MapController current;

    void Awake()
    {
        current = this;
    }

    public void loadMapForPlayers(int playerAmount)
    {
    }

    public void generateMap()
    {
    }

    public void buildPlatform(Vector2 position)
    {
    }

    public void destroyPlatform(Vector2 position)
    {
    }

    public void showAllPossiblePlatforms()
    {
    }

    public void hideAllPossiblePlatforms()
    {
    }

    public void spawnSummonPlates()
    {
    }

    public void deleteSummonPlates()
    {
    }

    public void showMoveableMonsters()
    {
    }

    public void hideMoveableMonsters()
    {
    }

    public void ClickedOnPlatform(Vector2 position)
    {
    }
}
