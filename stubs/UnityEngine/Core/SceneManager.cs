// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement): scenes are built by the start program's SceneBuilder.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene.</summary>
    public struct Scene
    {
        public int buildIndex { get; internal set; }

        public string name => "Scene" + buildIndex;
    }

    /// <summary>
    /// LoadScene is carried out at the end of the frame: every object not kept by DontDestroyOnLoad is
    /// destroyed, then SceneBuilder builds the scene of that index.
    /// </summary>
    public static class SceneManager
    {
        private static int activeIndex;
        private static int? pending;

        /// <summary>Builds the scene of the given build index (set by the start program).</summary>
        public static Action<int> SceneBuilder;

        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex };

        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            int index = pending.Value;
            pending = null;
            foreach (GameObject go in Engine.gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.treeParent == null && !go.keptOnLoad)
                {
                    Engine.DestroyNow(go);
                }
            }
            activeIndex = index;
            SceneBuilder?.Invoke(index);
        }

        internal static void Reset()
        {
            activeIndex = 0;
            pending = null;
            SceneBuilder = null;
        }
    }
}
