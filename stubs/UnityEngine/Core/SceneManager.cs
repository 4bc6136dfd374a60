// Stand-in for Unity's UnityEngine.SceneManagement (engine not available here): scenes are builders registered by the host.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        // Loads at the end of the frame: every object not kept with DontDestroyOnLoad goes, then the scene's builder runs.
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return Host.activeScene; }
    }
}
