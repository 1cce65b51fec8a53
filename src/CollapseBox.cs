using UnityEngine;

public class CollapseBox : MonoBehaviour
{
    public bool interactable = true;

    public void SetCollapsed(bool collapsed)
    {
    }
}
