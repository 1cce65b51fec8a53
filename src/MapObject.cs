using UnityEngine;

public class MapObject : MonoBehaviour
{
    public static MapObject current_selected;

    public Color GetColor()
    {
        return default;
    }

    public void EndEditing()
    {
    }
}
