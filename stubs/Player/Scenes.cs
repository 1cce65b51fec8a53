// Stand-in for the engine's build settings: every scene the game loads, by name, with its C# definition.
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.AddScene("menu", MenuScene.Build);
        SceneManager.AddScene("game", GameScene.Build);
        SceneManager.AddScene("singleplayer", SingleplayerScene.Build);
        SceneManager.AddScene("mapeditor", MapEditorScene.Build);
        SceneManager.AddScene("development", DevelopmentScene.Build);
        // The tutorial only has a name in this code: its contents are not part of it.
        SceneManager.AddScene("tutorial", () => { });
    }
}
