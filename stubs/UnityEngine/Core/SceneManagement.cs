// Stand-in for Unity's SceneManagement (engine not available here): scenes hold no content; loading destroys
// what is not DontDestroyOnLoad, lets the host build the new scene (EngineHost.SceneBuilder), raises sceneLoaded.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name => EngineHost.SceneNames != null && buildIndex < EngineHost.SceneNames.Length
            ? EngineHost.SceneNames[buildIndex] : "Scene" + buildIndex;
    }

    public static class SceneManager
    {
        static int active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        /// <summary>
        /// The scene switch happens at once in this stub; Unity completes a LoadScene call in the
        /// next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Load(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            EngineHost.pendingLoads.Add((sceneBuildIndex, op));
            return op;
        }

        internal static void Load(int index)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
                if (go.transform.parentT == null && !go.dontDestroy) EngineHost.DestroyNow(go);
            active = index;
            EngineHost.SceneBuilder?.Invoke(index);
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = 0;
            sceneLoaded = null;
        }
    }
}
