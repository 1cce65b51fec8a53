using UnityEngine;

/// <summary>
/// Marks the selected level button of the world; null removes the mark.
/// </summary>
public class ButtonConnector : MonoBehaviour
{
    public Transform mark;

    public void select(GameObject button)
    {
        mark.gameObject.SetActive(button != null);
        if (button != null)
            mark.position = button.transform.position;
    }
}
