// Stand-in for UnityEngine.SceneManagement (scenes built by registered builders) and UnityEngine.Resources (registered assets).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded = true;
    }

    public static class Resources
    {
        private static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        // Host side: obj becomes an asset under folder, out of every scene: no messages, not found, outlives Engine.Reset.
        public static void Register(string folder, Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.SetParentRaw(null);
                go.asset = true;
                go.sceneData = null;
                Engine.Refresh(go);
            }
            assets.Add(new KeyValuePair<string, Object>(folder, obj));
        }

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(a => a.Key == path && a.Value is T && !Object.IsNull(a.Value)).Select(a => (T)a.Value).ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects() { SceneData d = data; return Engine.objects.Where(g => !g.destroyed && g.transform.parent == null && d != null && g.sceneData == d).ToArray(); }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static SceneData active, building;
        internal static readonly SceneData ddol = new SceneData { name = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Where new roots go: the scene being built, else the active one.
        internal static SceneData Target => building ?? active;

        static SceneManager() { ResetScenes(); }

        // Host side: how the game builds a scene (the objects build makes go into the new scene).
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        internal static void ResetScenes()
        {
            foreach (SceneData d in loaded) d.loaded = false;
            loaded.Clear();
            active = new SceneData { name = "Untitled" };
            loaded.Add(active);
            building = null;
        }

        // At once: Single unloads every loaded scene (not DontDestroyOnLoad's) and makes the new one active; Additive adds it.
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            SceneData scene = new SceneData { name = name };
            if (mode == LoadSceneMode.Single)
            {
                SceneData[] old = loaded.ToArray();
                active = scene;
                foreach (SceneData d in old) Unload(d);
            }
            loaded.Add(scene);
            SceneData outer = building;
            building = scene;
            try { build(); }
            finally { building = outer; }
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // The scene is removed here before the call returns, and the returned operation
            // carries no progress. Unity unloads over later frames and refuses to unload the last
            // loaded scene. This stub unloads it anyway and puts an empty Untitled scene in its
            // place.
            Unload(scene.data);
            return new AsyncOperation();
        }

        private static void Unload(SceneData data)
        {
            if (data == null || !loaded.Remove(data)) return;
            foreach (GameObject root in new Scene(data).GetRootGameObjects()) Engine.DestroyNow(root);
            data.loaded = false;
            if (active != data) return;
            active = loaded.FirstOrDefault();
            if (active == null) loaded.Add(active = new SceneData { name = "Untitled" });
        }
    }
}
