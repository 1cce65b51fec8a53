using UnityEngine;

public class LevelButton : MonoBehaviour
{
    public string level = "";
    public int display_card;

    public void DoUpdate()
    {
    }

    public void UpdateLineRenderer()
    {
    }
}
