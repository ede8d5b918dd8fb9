// Stand-in for UnityEngine.SceneManagement: no scene files; a host registers a builder for each scene, and a
// load ends the current scene's objects (not those kept with DontDestroyOnLoad) and runs the new scene's builder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        private static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        private static Scene active;
        private static int? pending;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers the builder of a scene, by its build index and its name.</summary>
        public static void Register(int buildIndex, string name, Action build) { scenes[buildIndex] = (name, build); }
        internal static void Reset() { scenes.Clear(); active = default(Scene); pending = null; sceneLoaded = null; }

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }
        public static void LoadScene(string sceneName) { pending = IndexOf(sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation { progress = 0.9f };
            op.activate = () => pending = sceneBuildIndex;
            Engine.After(0f, () => { if (op.allowSceneActivation && op.activate != null) { op.activate(); op.activate = null; } });
            loads.Add(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName)); }
        private static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        private static int IndexOf(string sceneName)
        {
            foreach (KeyValuePair<int, (string name, Action build)> s in scenes) if (s.Value.name == sceneName) return s.Key;
            throw new ArgumentException("Scene '" + sceneName + "' is not registered");
        }

        /// <summary>Loads the scene asked for since the last frame: Unity loads between frames.</summary>
        internal static void LoadPending()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            if (!scenes.TryGetValue(index, out (string name, Action build) scene)) throw new ArgumentException("Scene " + index + " is not registered");
            foreach (GameObject root in Engine.Roots().Where(r => !r.keepOnLoad)) Object.DestroyImmediate(root);
            active = new Scene { name = scene.name, buildIndex = index };
            scene.build();
            foreach (AsyncOperation op in loads) { op.progress = 1f; op.isDone = true; }
            loads.Clear();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
