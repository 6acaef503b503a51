// Stand-in for Unity's UnityEngine.SceneManagement (scenes are built by builders the host registers; loads happen at the next frame).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        // Stand-in only: objects created while build runs belong to that scene.
        public static void RegisterBuilder(string sceneName, Action build) => builders[sceneName] = build;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (builders.TryGetValue(sceneName, out var build))
                return Engine.Queue(() => Engine.LoadScene(sceneName, build, mode == LoadSceneMode.Additive));
            Debug.LogError("Scene " + sceneName + " has no builder");
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.Queue(() => Engine.UnloadScene(sceneName));
    }
}
