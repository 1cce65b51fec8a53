using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A level point of a campaign world: shows its monster and whether it is done, and is joined by
/// a line to the level before it.
/// </summary>
public class LevelButton : MonoBehaviour, IPointerClickHandler
{
    public string level = "";
    public int display_card;
    public TextMesh levelText;
    public TextMesh monsterText;
    public GameObject completedMark;
    public LineRenderer line;

    public void DoUpdate()
    {
        levelText.text = level;
        monsterText.text = CardManager.current.all_cards[display_card].CardName;
        completedMark.SetActive((" " + SingleplayerManager.current.selectedWorldProgress + " ").Contains(" " + level + " "));
    }

    /// <summary>
    /// Level "w.n" follows "w.(n-1)"; a first level or a name without a number follows none (null).
    /// </summary>
    public static string PreviousLevel(string level)
    {
        int dot = level.LastIndexOf('.');
        if (!int.TryParse(level.Substring(dot + 1), out int n) || n <= 1)
            return null;
        return level.Substring(0, dot + 1) + (n - 1);
    }

    public void UpdateLineRenderer()
    {
        line.positionCount = 0;
        string before = PreviousLevel(level);
        foreach (LevelButton other in FindObjectsOfType<LevelButton>())
            if (other.level == before)
            {
                line.positionCount = 2;
                line.SetPosition(0, transform.position);
                line.SetPosition(1, other.transform.position);
            }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        LevelSelectCamera.current.selectLevel(this);
    }
}
