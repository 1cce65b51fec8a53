// Stand-in for the engine's scene manager: scenes are C# definitions that the player registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> definitions = new Dictionary<string, Action>();
        internal static Scene active = new Scene("");

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers a scene definition: the action builds its objects; prefabs it makes are kept with Runtime.KeepAsTemplate.</summary>
        public static void AddScene(string name, Action build) { definitions[name] = build; }

        /// <summary>The scene is built at the end of the current frame, after every object not kept by DontDestroyOnLoad is destroyed.</summary>
        public static void LoadScene(string sceneName) { Runtime.RequestScene(sceneName); }

        public static Scene GetActiveScene() { return active; }

        internal static void RaiseLoaded(Scene scene) { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }
    }
}
