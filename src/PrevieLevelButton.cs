using UnityEngine;

/// <summary>
/// A level point of a campaign world in the map editor: shows its level and monster and is joined
/// by a line to the level before it.
/// </summary>
public class PrevieLevelButton : MonoBehaviour
{
    public string level = "";
    public int display_card;
    public int intelligence;
    public string mapname = "";
    // Deck as "<cardId>x<amount>" entries separated by commas.
    public string cards = "";
    public TextMesh levelText;
    public TextMesh monsterText;
    public LineRenderer line;

    // Runs once the previous world's points are gone, so loaded points join the right ones.
    void Start()
    {
        DoUpdate();
    }

    public void DoUpdate()
    {
        levelText.text = level;
        monsterText.text = CardManager.current.all_cards.TryGetValue(display_card, out Card card) ? card.CardName : "";
        // Its level may be the one another point follows.
        foreach (PrevieLevelButton point in FindObjectsOfType<PrevieLevelButton>())
            point.UpdateLineRenderer();
    }

    /// <summary>
    /// Draws the line to the level this one follows, by the rule of LevelButton.PreviousLevel.
    /// </summary>
    public void UpdateLineRenderer()
    {
        line.positionCount = 0;
        string before = LevelButton.PreviousLevel(level);
        foreach (PrevieLevelButton other in FindObjectsOfType<PrevieLevelButton>())
            if (other.level == before)
            {
                line.positionCount = 2;
                line.SetPosition(0, transform.position);
                line.SetPosition(1, other.transform.position);
            }
    }
}
