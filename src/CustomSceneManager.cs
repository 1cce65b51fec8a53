using UnityEngine;

public class CustomSceneManager : MonoBehaviour
{
    public static void LoadScene(string scene, bool showLoadingScreen, bool async)
    {
    }

    public static void ShowLoadingScreen(bool instant = false)
    {
    }

    public static void HideLoadingScreen()
    {
    }
}
