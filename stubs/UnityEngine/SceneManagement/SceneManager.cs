// Stand-in for UnityEngine.SceneManagement (the Unity engine is not available here): scene
// records (name, build index, loaded) and loading and unloading them. Scenes have no content:
// loading one makes it loaded (and active as asked); unloading one destroys its root objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }
    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int sceneHandle;
        internal Scene(int handle) { sceneHandle = handle; }
        internal SceneManager.Record Record { get { return SceneManager.Find(sceneHandle); } }
        public int handle { get { return sceneHandle; } }
        public string name { get { var r = Record; return r == null ? null : r.name; } set { var r = Record; if (r != null) r.name = value; } }
        /// <summary>
        /// The path is the name under a fixed Assets/Scenes folder, whereas Unity gives the scene
        /// asset's real path.
        /// </summary>
        public string path { get { var r = Record; return r == null ? null : "Assets/Scenes/" + r.name + ".unity"; } }
        public int buildIndex { get { var r = Record; return r == null ? -1 : r.buildIndex; } }
        public bool isLoaded { get { var r = Record; return r != null && r.loaded; } }
        public bool isDirty { get { return false; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return Record != null; }
        public GameObject[] GetRootGameObjects()
        {
            int h = sceneHandle;
            return UnityStandIn.AllGameObjects().Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public bool Equals(Scene other) { return sceneHandle == other.sceneHandle; }
        public override bool Equals(object obj) { return obj is Scene && Equals((Scene)obj); }
        public override int GetHashCode() { return sceneHandle; }
        public static bool operator ==(Scene a, Scene b) { return a.sceneHandle == b.sceneHandle; }
        public static bool operator !=(Scene a, Scene b) { return a.sceneHandle != b.sceneHandle; }
    }

    public static class SceneManager
    {
        internal class Record { public int handle; public string name; public int buildIndex; public bool loaded; public int loadOrder; }

        static readonly List<Record> records = new List<Record>();
        static int activeHandle;
        static int nextHandle = 1;
        static int loadCounter;
        internal const int DontDestroyOnLoadScene = -1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static Record Find(int handle) { return records.FirstOrDefault(r => r.handle == handle); }

        internal static void ResetScenes(string[] buildScenes)
        {
            records.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            records.Add(new Record { handle = DontDestroyOnLoadScene, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true });
            for (int i = 0; i < buildScenes.Length; i++)
                records.Add(new Record { handle = nextHandle++, name = buildScenes[i], buildIndex = i });
            records[1].loaded = true;
            records[1].loadOrder = ++loadCounter;
            activeHandle = records[1].handle;
        }

        /// <summary>Stand-in only: adds a scene to the build settings, as the editor's build list would.</summary>
        public static void AddBuildScene(string name)
        {
            if (records.Any(r => r.name == name && r.buildIndex >= 0)) return;
            records.Add(new Record { handle = nextHandle++, name = name, buildIndex = sceneCountInBuildSettings });
        }

        static IEnumerable<Record> Loaded { get { return records.Where(r => r.loaded && r.handle != DontDestroyOnLoadScene).OrderBy(r => r.loadOrder); } }

        public static int sceneCount { get { return Loaded.Count(); } }
        public static int loadedSceneCount { get { return sceneCount; } }
        public static int sceneCountInBuildSettings { get { return records.Count(r => r.buildIndex >= 0); } }

        public static Scene GetActiveScene() { return new Scene(activeHandle); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            activeHandle = scene.handle;
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }
        public static Scene[] GetAllScenes() { return Loaded.Select(r => new Scene(r.handle)).ToArray(); }
        public static Scene GetSceneAt(int index) { return new Scene(Loaded.ElementAt(index).handle); }
        /// <summary>Searches the loaded scenes, as Unity does, by name or by (partial) path.</summary>
        public static Scene GetSceneByName(string name)
        {
            Record r = Loaded.FirstOrDefault(x => Matches(x, name));
            return new Scene(r == null ? 0 : r.handle);
        }

        /// <summary>A scene is named by its name, its path (with or without .unity) or the end of its path.</summary>
        static bool Matches(Record x, string name)
        {
            string path = "Assets/Scenes/" + x.name;
            return x.name == name || path + ".unity" == name || path == name || path.EndsWith("/" + name);
        }

        internal static bool IsInBuild(string name) { return Resolve(name) != null; }
        /// <summary>
        /// Only the file name of the path is compared, so a path in any folder matches a loaded
        /// scene of that name, whereas Unity matches the full path.
        /// </summary>
        public static Scene GetSceneByPath(string scenePath) { return GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(scenePath)); }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            Record r = records.FirstOrDefault(x => x.buildIndex == buildIndex && buildIndex >= 0);
            return new Scene(r == null ? 0 : r.handle);
        }

        static Record Resolve(string name) { return records.FirstOrDefault(x => x.buildIndex >= 0 && Matches(x, name)); }
        static Record Resolve(int index) { return records.FirstOrDefault(x => x.buildIndex == index && index >= 0); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadNow(Resolve(sceneName), sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadNow(Resolve(sceneBuildIndex), sceneBuildIndex.ToString(), mode); }
        /// <summary>
        /// The local physics mode in the parameters is ignored, whereas Unity gives the scene its
        /// own physics scene when one is asked for.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) { LoadScene(sceneName, parameters.loadSceneMode); return GetSceneByName(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadLater(Resolve(sceneName), sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadLater(Resolve(sceneBuildIndex), sceneBuildIndex.ToString(), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) { return LoadSceneAsync(sceneName, parameters.loadSceneMode); }

        static bool Missing(Record r, string what)
        {
            if (r != null) return false;
            Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return true;
        }

        /// <summary>
        /// Loading is done at once: in Single mode the old scenes are unloaded, then the active
        /// scene is set and sceneLoaded is raised, all before the call returns, whereas Unity's
        /// LoadScene finishes in the next frame.
        /// </summary>
        static void LoadNow(Record r, string what, LoadSceneMode mode)
        {
            if (Missing(r, what)) return;
            if (mode == LoadSceneMode.Single)
                foreach (Record loaded in Loaded.ToList()) Unload(loaded);
            r.loaded = true;
            r.loadOrder = ++loadCounter;
            if (mode == LoadSceneMode.Single || records.All(x => x.handle == DontDestroyOnLoadScene || !x.loaded || x == r)) activeHandle = r.handle;
            if (sceneLoaded != null) sceneLoaded(new Scene(r.handle), mode);
        }

        static AsyncOperation LoadLater(Record r, string what, LoadSceneMode mode)
        {
            if (Missing(r, what)) return null;
            var op = new AsyncOperation();
            op.onDone = () => LoadNow(r, what, mode);
            UnityStandIn.AddOperation(op);
            return op;
        }

        static void Unload(Record r)
        {
            foreach (GameObject root in new Scene(r.handle).GetRootGameObjects()) root.DestroyNow();
            r.loaded = false;
            if (activeHandle == r.handle)
            {
                Record next = Loaded.FirstOrDefault();
                activeHandle = next == null ? 0 : next.handle;
            }
            if (sceneUnloaded != null) sceneUnloaded(new Scene(r.handle));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadLater(records.FirstOrDefault(x => x.loaded && x.name == sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadLater(records.FirstOrDefault(x => x.loaded && x.buildIndex == sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadLater(scene.isLoaded ? scene.Record : null); }
        /// <summary>
        /// The options are ignored, whereas Unity with UnloadAllEmbeddedSceneObjects also unloads
        /// the objects loaded from the scene's file.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) { return UnloadSceneAsync(sceneName); }
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) { return UnloadSceneAsync(scene); }
        public static bool UnloadScene(string sceneName) { return UnloadNow(records.FirstOrDefault(x => x.loaded && x.name == sceneName)); }
        public static bool UnloadScene(int sceneBuildIndex) { return UnloadNow(records.FirstOrDefault(x => x.loaded && x.buildIndex == sceneBuildIndex)); }
        public static bool UnloadScene(Scene scene) { return UnloadNow(scene.isLoaded ? scene.Record : null); }

        static bool UnloadNow(Record r)
        {
            if (r == null || r.handle == DontDestroyOnLoadScene || sceneCount <= 1) return false;
            Unload(r);
            return true;
        }

        static AsyncOperation UnloadLater(Record r)
        {
            if (r == null || r.handle == DontDestroyOnLoadScene)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            op.onDone = () => { if (r.loaded) Unload(r); };
            UnityStandIn.AddOperation(op);
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.transform.root.gameObject.MoveToScene(scene.handle); }
        public static Scene CreateScene(string sceneName)
        {
            var r = new Record { handle = nextHandle++, name = sceneName, buildIndex = -1, loaded = true, loadOrder = ++loadCounter };
            records.Add(r);
            return new Scene(r.handle);
        }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) { return SceneManager.GetSceneByPath(scenePath).buildIndex; }
        public static string GetScenePathByBuildIndex(int buildIndex) { return SceneManager.GetSceneByBuildIndex(buildIndex).path ?? ""; }
    }
}
