using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// A row of choice buttons: the chosen one is shown pressed (not interactable).
/// </summary>
public class ActiveButtonHighlighter : MonoBehaviour
{
    public void HighlightButton(int index)
    {
        Button[] buttons = GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = i != index;
    }
}
