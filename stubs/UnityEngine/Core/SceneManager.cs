// Stand-in for Unity's UnityEngine.SceneManagement (engine not available here): scenes are builders registered by the host.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        private readonly string sceneName;
        private readonly int index;

        internal Scene(string name, int buildIndex)
        {
            sceneName = name;
            index = buildIndex;
        }

        public string name { get { return sceneName; } }
        public int buildIndex { get { return sceneName == null ? -1 : index; } }
    }

    public static class SceneManager
    {
        // Loads at the end of the frame: every object not kept with DontDestroyOnLoad goes, then the scene's builder runs.
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.RequestScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(Host.SceneName(sceneBuildIndex) ?? "#" + sceneBuildIndex); }
        public static Scene GetActiveScene() { return Host.activeScene; }
    }
}
