// Stand-in of the Unity engine: scene loading. A load destroys the root objects not kept by
// DontDestroyOnLoad and runs what the host registered for that scene name (Engine.AddScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        // As in Unity, the scene loads at the start of the next frame.
        public static void LoadScene(string sceneName) => Engine.pendingLoads.Add(sceneName);

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.scenes.Count)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
                return;
            }
            LoadScene(Engine.scenes[sceneBuildIndex].name);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName };
            Engine.asyncLoads.Add(op);
            return op;
        }

        internal static void RaiseLoaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        internal static void ClearEvents() => sceneLoaded = null;
    }
}
