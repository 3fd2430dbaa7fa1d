// Stand-in for Unity's scene management (not the real engine): scenes are the builds registered with Host.AddScene.
using System;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Loaded(string name, LoadSceneMode mode) { sceneLoaded?.Invoke(new Scene { name = name }, mode); }
        internal static void Clear() { sceneLoaded = null; }

        public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }

        // In the current frame's scene-load phase, or at once outside a frame.
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Host.sceneNames[sceneBuildIndex]); }
        public static void LoadScene(string sceneName) { Host.QueueLoad(sceneName, LoadSceneMode.Single, null, 1); }

        // Done a few frames later; progress rises to 0.9 meanwhile.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            Host.QueueLoad(sceneName, mode, op, 4);
            return op;
        }
    }
}
