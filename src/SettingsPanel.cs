using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
    public static float GetMaxFactorForResolution(int width, int height)
    {
        return default;
    }

    public static void updateUiScale()
    {
    }
}
