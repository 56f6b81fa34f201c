// Stand-in for Unity's UnityEngine.SceneManagement: one scene (build index 0), rebuilt by the builder registered with Host.RegisterScene at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => SceneManager.SceneName;
        public int buildIndex => 0;
        public bool isLoaded => true;
        public bool IsValid() => true;
    }

    public static class SceneManager
    {
        internal const string SceneName = "Main";

        public static Scene GetActiveScene() => new Scene();

        // As in Unity the load happens at the end of the current frame: every object (except DontDestroyOnLoad ones) is destroyed and the scene built again.
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex != 0) { Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded: only scene 0 is registered."); return; }
            Host.RequestLoad();
        }
        public static void LoadScene(string sceneName)
        {
            if (sceneName != SceneName && sceneName != "0") { Debug.LogError($"Scene '{sceneName}' couldn't be loaded: only '{SceneName}' is registered."); return; }
            Host.RequestLoad();
        }
    }
}
