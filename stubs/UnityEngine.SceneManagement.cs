// Stand-in for Unity's scene manager (namespace UnityEngine.SceneManagement): it records the scene
// asked for, and the host loads it.
namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>The scene asked for and not yet loaded by the host, or null.</summary>
        public static string pendingScene;
        public static void LoadScene(string sceneName) { pendingScene = sceneName; }
    }
}
