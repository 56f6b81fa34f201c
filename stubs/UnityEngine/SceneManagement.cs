// Stand-in for Unity's UnityEngine (SceneManagement): one scene (build index 0), rebuilt by the builder registered with Host.RegisterScene at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // As in Unity the load happens at the end of the current frame: every object (except DontDestroyOnLoad ones) is destroyed and the scene built again.
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex != 0) { Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded: only scene 0 is registered."); return; }
            Host.RequestLoad();
        }
    }
}
