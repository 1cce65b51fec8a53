using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    // The UI is laid out for this resolution; the scale may grow until the screen is filled.
    static readonly Vector2 referenceResolution = new Vector2(1280, 720);

    /// <summary>
    /// The largest UI scale the screen allows; 0 x 0 means the current screen.
    /// </summary>
    public static float GetMaxFactorForResolution(int width, int height)
    {
        if (width == 0 || height == 0)
        {
            width = Screen.width;
            height = Screen.height;
        }
        return Mathf.Max(1f, Mathf.Min(width / referenceResolution.x, height / referenceResolution.y));
    }

    public static void updateUiScale()
    {
        foreach (CanvasScaler scaler in FindObjectsOfType<CanvasScaler>())
            scaler.scaleFactor = Userdata.current.uiScale;
    }
}
