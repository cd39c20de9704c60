// Stand-in for the Unity engine API (not the engine itself): SceneManager, Scene, LoadSceneMode, AsyncOperation.
namespace UnityEngine
{
    /// <summary>
    /// Empty here: unlike Unity's AsyncOperation, it has no isDone, progress or completed event
    /// with which to follow a load.
    /// </summary>
    public class AsyncOperation { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return Engine.BuildCount; } }
        public static Scene GetActiveScene() { return Engine.ActiveScene; }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(sceneBuildIndex, null, mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(-1, sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.QueueLoad(sceneBuildIndex, null, LoadSceneMode.Single, Engine.AsyncLoadSeconds); }
    }
}
