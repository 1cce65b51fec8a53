using UnityEngine;

public class LevelSelectCamera : MonoBehaviour
{
    public static LevelSelectCamera current;

    public string level_selected = "";

    void Awake()
    {
        current = this;
    }

    public void CalculateZoom()
    {
    }

    public void closeEnemy()
    {
    }
}
