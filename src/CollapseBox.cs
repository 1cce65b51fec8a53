using UnityEngine;

/// <summary>
/// A settings box whose content its header button shows or hides; one that is not interactable
/// stays collapsed.
/// </summary>
public class CollapseBox : MonoBehaviour
{
    public Transform content;
    bool _interactable = true;

    public bool interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;
            if (!value)
                SetCollapsed(true);
        }
    }

    public void SetCollapsed(bool collapsed)
    {
        content.gameObject.SetActive(!collapsed && interactable);
    }

    public void ToggleCollapsed()
    {
        SetCollapsed(content.gameObject.activeSelf);
    }
}
