// Stand-in for UnityEngine.SceneManagement (scenes built by registered builders) and UnityEngine.Resources (registered assets).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        private static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal string name;
        internal int buildIndex = -1;
        internal bool loaded = true;
    }

    public static class Resources
    {
        private static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        // Host side: obj becomes an asset under folder (out of every scene: no messages, not found, outlives Engine.Reset).
        public static void Register(string folder, Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.SetParentRaw(null);
                go.asset = true;
                go.sceneData = null;
                Engine.Refresh(go);
            }
            assets.Add(new KeyValuePair<string, Object>(folder.Trim('/'), obj));
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            path = path.Trim('/');
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> a in assets)
            {
                if (a.Key != path || Object.IsNull(a.Value)) continue;
                if (type.IsInstanceOfType(a.Value)) found.Add(a.Value);
                else if (a.Value is GameObject go && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) != null) found.Add(go.GetComponent(type));
            }
            return found.ToArray();
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            int cut = path.LastIndexOf('/');
            string folder = cut < 0 ? "" : path.Substring(0, cut), name = path.Substring(cut + 1);
            return LoadAll(folder, type).FirstOrDefault(o => o.name == name);
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get => data?.name; set { if (data != null) data.name = value; } }
        public int buildIndex => data?.buildIndex ?? -1;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;
        public int rootCount => GetRootGameObjects().Length;
        public string path => data == null ? "" : "Assets/" + data.name + ".unity";

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return Engine.objects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneData == d && d != null).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> buildOrder = new List<string>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static SceneData active, building;
        internal static readonly SceneData ddol = new SceneData { name = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // Where new roots go: the scene being built, else the active one.
        internal static SceneData Target => building ?? active;

        static SceneManager() { ResetScenes(); }

        // Host side: how the game builds a scene (its objects are made by build, in the new scene).
        public static void RegisterScene(string name, Action build)
        {
            if (!buildOrder.Contains(name)) buildOrder.Add(name);
            builders[name] = build;
        }

        internal static void ResetScenes()
        {
            foreach (SceneData d in loaded) d.loaded = false;
            loaded.Clear();
            active = new SceneData { name = "Untitled" };
            loaded.Add(active);
            building = null;
        }

        public static int sceneCount => loaded.Count;
        public static int sceneCountInBuildSettings => buildOrder.Count;
        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(d => d.name == name));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(loaded.FirstOrDefault(d => d.buildIndex == index));

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded) return false;
            Scene old = GetActiveScene();
            active = scene.data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(int buildIndex) => LoadScene(buildOrder[buildIndex], LoadSceneMode.Single);
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);

        public static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            SceneData scene = new SceneData { name = name, buildIndex = buildOrder.IndexOf(name) };
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in loaded.ToArray()) Unload(old);
                Scene before = GetActiveScene();
                active = scene;
                Time.levelLoadTime = Time.timeD;
                activeSceneChanged?.Invoke(before, new Scene(scene));
            }
            loaded.Add(scene);
            SceneData outer = building;
            building = scene;
            try { build(); }
            finally { building = outer; }
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) { LoadScene(name, mode); return new AsyncOperation(); }
        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(buildOrder[buildIndex], mode);
        public static AsyncOperation UnloadSceneAsync(Scene scene) { Unload(scene.data); return new AsyncOperation(); }
        public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));
        public static bool UnloadScene(Scene scene) { Unload(scene.data); return true; }

        private static void Unload(SceneData data)
        {
            if (data == null || !loaded.Contains(data)) return;
            Scene scene = new Scene(data);
            foreach (GameObject root in scene.GetRootGameObjects()) Engine.DestroyNow(root);
            loaded.Remove(data);
            data.loaded = false;
            if (active == data) active = loaded.FirstOrDefault() ?? active;
            sceneUnloaded?.Invoke(scene);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public int GetPersistentEventCount() => 0;
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg); }
    }
}
