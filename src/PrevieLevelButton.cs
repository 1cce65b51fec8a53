using UnityEngine;

/// <summary>
/// A level point of a campaign world in the map editor.
/// </summary>
public class PrevieLevelButton : MonoBehaviour
{
    public string level = "";
    public int display_card;
    public int intelligence;
    public string mapname = "";
    // Deck as "<cardId>x<amount>" entries separated by commas.
    public string cards = "";

    public void DoUpdate()
    {
    }

    public void UpdateLineRenderer()
    {
    }
}
