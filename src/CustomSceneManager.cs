using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scenes and shows a loading overlay that survives scene changes. Show and hide only set
/// the wanted state, which Update applies, so worker threads may call them too.
/// </summary>
public class CustomSceneManager : MonoBehaviour
{
    public static CustomSceneManager current;
    public GameObject loadingScreen;

    static volatile bool loadingShown;
    // Counts ShowLoadingScreen calls, so a scene that shows the overlay itself while it loads keeps it.
    static volatile int shownCount;

    void Awake()
    {
        if (current != null)
        {
            Destroy(gameObject);
            return;
        }
        current = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (loadingScreen.activeSelf != loadingShown)
            loadingScreen.SetActive(loadingShown);
    }

    /// <summary>
    /// The overlay shown for the load is hidden once the new scene runs, unless that scene showed it again.
    /// </summary>
    public static void LoadScene(string scene, bool showLoadingScreen, bool async)
    {
        if (showLoadingScreen)
            ShowLoadingScreen(true);
        int shownBefore = shownCount;
        SceneManager.LoadScene(scene);
        if (current != null)
            current.StartCoroutine(current.hideAfterLoad(shownBefore));
    }

    IEnumerator hideAfterLoad(int shownBefore)
    {
        yield return null;
        if (shownCount == shownBefore)
            HideLoadingScreen();
    }

    public static void ShowLoadingScreen(bool instant = false)
    {
        shownCount++;
        loadingShown = true;
        if (instant && current != null)
            current.Update();
    }

    public static void HideLoadingScreen()
    {
        loadingShown = false;
    }
}
