// Stand-in for the Unity engine's scene management. A scene is built by name from a builder that the game
// registers (its scene catalogue): the builder makes the scene's root objects; the engine then awakes them
// (in DefaultExecutionOrder, so a SceneContext injects first). Single loads destroy the loaded scenes (not
// DontDestroyOnLoad); additive loads keep them. Loads happen at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AsyncOperation : YieldInstruction
    {
        private bool done;
        public bool isDone => done;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        public void Complete()
        {
            if (done) return;
            done = true;
            EngineLoop.MarkActivity();
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum LocalPhysicsMode { None, Physics2D, Physics3D }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public sealed class Scene
    {
        private static int nextHandle = 1;
        private readonly List<GameObject> roots = new List<GameObject>();

        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
            handle = nextHandle++;
        }

        public string name { get; }
        public int buildIndex { get; }
        public int handle { get; }
        /// <summary>
        /// The path is built from the name under one fixed folder, whereas in Unity it is the scene
        /// asset's real project path.
        /// </summary>
        public string path => "Assets/Scenes/" + name + ".unity";
        public bool isLoaded { get; internal set; }
        /// <summary>
        /// This is always true here, whereas Unity's Scene is a struct and a default or unmatched
        /// Scene reports false; this stub's lookups give null instead.
        /// </summary>
        public bool IsValid() => true;
        public GameObject[] GetRootGameObjects() => roots.Where(r => !r.destroyed).ToArray();

        internal void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal void RemoveRoot(GameObject go) => roots.Remove(go);
        internal int RootIndexOf(GameObject go) => roots.IndexOf(go);
        internal void SetRootIndex(GameObject go, int index) { roots.Remove(go); roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go); }
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> buildOrder = new List<string>();
        private static readonly List<Scene> loaded = new List<Scene>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static Scene active;

        internal static Scene DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad", -1) { isLoaded = true };
        internal static Scene building;
        private static Scene runtimeScene;
        internal static float LastLoadTime;

        // The scene that new GameObjects go to: the one being built, else the active one.
        internal static Scene SceneForNewObjects
        {
            get => building ?? active ?? (runtimeScene ??= NewLoaded("Untitled"));
            set => building = value;
        }

        private static Scene NewLoaded(string name)
        {
            var s = new Scene(name, -1) { isLoaded = true };
            loaded.Add(s);
            active ??= s;
            return s;
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        // The game's scene catalogue registers a builder per scene name.
        public static void RegisterScene(string name, Action builder)
        {
            if (!builders.ContainsKey(name)) buildOrder.Add(name);
            builders[name] = builder;
        }

        public static bool IsRegistered(string name) => builders.ContainsKey(name);
        public static IReadOnlyList<string> RegisteredScenes => buildOrder;

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => active ?? SceneForNewObjects;

        public static Scene GetSceneAt(int index) => loaded[index];
        public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => s.name == name);
        public static Scene GetSceneByBuildIndex(int index) => loaded.FirstOrDefault(s => s.buildIndex == index);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
        /// <summary>
        /// This returns null, whereas Unity returns the Scene being loaded.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) { Queue(sceneName, parameters.loadSceneMode); return null; }
        public static void LoadScene(int buildIndex) => LoadScene(buildOrder[buildIndex]);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => Queue(sceneName, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode) => Queue(buildOrder[buildIndex], mode);

        private static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((name, mode, op));
            EngineLoop.MarkActivity();
            return op;
        }

        internal static bool HasPendingLoads => pending.Count > 0;

        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                var next = pending[0];
                if (!next.op.allowSceneActivation) return;
                pending.RemoveAt(0);
                Build(next.name, next.mode);
                next.op.Complete();
            }
        }

        private static void Build(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out var builder))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToList()) Unload(s);
                EngineLoop.FlushDestroys();
                runtimeScene = null;
            }
            var scene = new Scene(name, buildOrder.IndexOf(name));
            loaded.Add(scene);
            var previousActive = active;
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            var outer = building;
            building = scene;
            Lifecycle.BeginDefer();
            try { builder(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                building = outer;
                scene.isLoaded = true;
                LastLoadTime = Time.time;
                Lifecycle.EndDefer();
            }
            if (active != previousActive) activeSceneChanged?.Invoke(previousActive, active);
            sceneLoaded?.Invoke(scene, mode);
        }

        private static void Unload(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects()) root.DestroyNow();
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (active == scene) active = loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(scene);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int buildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(buildIndex));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene == null || !loaded.Contains(scene)) { op.Complete(); return op; }
            // Any loaded scene is unloaded here, the last one included, which leaves no active
            // scene, whereas Unity does not allow unloading the only loaded scene.
            EngineLoop.Schedule(0f, () => { Unload(scene); op.Complete(); });
            return op;
        }

        internal static IEnumerable<GameObject> AllLiveRootObjects() =>
            loaded.Concat(new[] { DontDestroyOnLoadScene }).SelectMany(s => s.GetRootGameObjects()).ToList();

        internal static void UnloadEverything()
        {
            pending.Clear();
            foreach (var s in loaded.ToList()) Unload(s);
            foreach (var root in DontDestroyOnLoadScene.GetRootGameObjects()) root.DestroyNow();
            active = null;
            runtimeScene = null;
            building = null;
        }
    }
}
