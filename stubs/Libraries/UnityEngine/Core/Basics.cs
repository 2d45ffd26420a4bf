// Stand-in for the Unity engine's Debug, Application, PlayerPrefs (a JSON file in the data folder),
// Resources (JSON files beside the program), JsonUtility and the serialization attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        // Every line logged, for tests to read; also written to standard output / error.
        public static readonly List<(LogType type, string message)> Lines = new List<(LogType, string)>();
        public static event Action<string, string, LogType> LogMessage;

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            lock (Lines) Lines.Add((type, text));
            var prefix = type == LogType.Log ? "[log] " : type == LogType.Warning ? "[warning] " : "[" + type.ToString().ToLowerInvariant() + "] ";
            if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(prefix + text);
            else Console.Error.WriteLine(prefix + text);
            LogMessage?.Invoke(text, "", type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        /// <summary>
        /// context is ignored here; in Unity it marks that object in the editor when the message is
        /// clicked.
        /// </summary>
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        public static string ProgramFolder => AppContext.BaseDirectory;

        public static string persistentDataPath
        {
            get
            {
                // Unity uses a folder chosen per company and product. Here it is GAME_DATA_DIR, or
                // player-data under the current directory, and it is created on each read.
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "player-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath => Path.Combine(ProgramFolder, "Data");
        public static string streamingAssetsPath => Path.Combine(ProgramFolder, "StreamingAssets");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string version { get; set; } = "1.0.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool QuitRequested { get; private set; }
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        public static event Action<string, string, LogType> logMessageReceived { add => Debug.LogMessage += value; remove => Debug.LogMessage -= value; }

        /// <summary>
        /// The process keeps running. Quit only sets QuitRequested, raises quitting and sends
        /// OnApplicationQuit, while Unity's player ends.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            quitting?.Invoke();
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>(true)) Lifecycle.InvokeMessage(b, "OnApplicationQuit");
        }

        /// <summary>
        /// No browser is opened; the address is only logged.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        internal static void ResetQuit() => QuitRequested = false;
    }

    // PlayerPrefs: a JSON file in the data folder.
    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, JToken> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>()
                        : new Dictionary<string, JToken>();
                }
                return values;
            }
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Each Set writes the whole file at once, whereas Unity writes changes on Save or when the
        /// application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;

        // Forgets what is cached, so that the file is read again (a restart).
        public static void Reload() => values = null;
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    // Resources.Load<T>(path) reads Resources/{path}.json beside the program into a ScriptableObject's
    // fields (a TextAsset gets the file's text); nothing there gives null, as in Unity.
    public static class Resources
    {
        // GAME_RESOURCES_DIR points it at another folder (tests use a copy whose addresses name their port).
        public static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
            }
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            foreach (var ext in new[] { ".json", ".txt", ".bytes", ".csv", "" })
            {
                var file = Path.Combine(Folder, path + ext);
                if (!File.Exists(file)) continue;
                var text = File.ReadAllText(file);
                // Only TextAsset, Object and ScriptableObject types are built. Any other type,
                // such as Sprite or AudioClip, gives null even when a file exists, where Unity
                // would return that asset.
                if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
                    return new TextAsset(text) { name = Path.GetFileName(path) };
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    var so = ScriptableObject.CreateInstance(type);
                    JsonUtility.FromJsonOverwrite(text, so);
                    so.name = Path.GetFileName(path);
                    return so;
                }
            }
            return null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request is done before it is returned, whereas Unity's usually finishes on a
            // later frame.
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }

        /// <summary>
        /// Does nothing here; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    // JsonUtility: the fields Unity would serialize, by name.
    public static class JsonUtility
    {
        private static JsonSerializer Serializer => JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        });

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var token = JToken.FromObject(obj, Serializer);
            return token.ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JToken.Parse(json).ToObject(type, Serializer);

        public static void FromJsonOverwrite(string json, object target)
        {
            using (var reader = new StringReader(json)) Serializer.Populate(reader, target);
        }

        private sealed class SerializedFieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (objectType.IsPrimitive || objectType == typeof(string) || typeof(System.Collections.IEnumerable).IsAssignableFrom(objectType))
                    return base.GetSerializableMembers(objectType);
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (SceneData.IsSerialized(f) && !list.Any(m => m.Name == f.Name)) list.Add(f);
                return list;
            }

            // Unity builds serialized objects without calling a constructor that takes parameters.
            protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                if (!t.IsValueType && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) == null)
                {
                    c.OverrideCreator = null;
                    c.CreatorParameters.Clear();
                    c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                }
                return c;
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                if (typeof(Object).IsAssignableFrom(p.PropertyType)) p.Ignored = true;
                return p;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    /// <summary>
    /// These attributes drop their arguments. RequireComponent keeps no types, so no required
    /// component can be added from it, unlike Unity, which adds them when the behaviour is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } public RequireComponent(Type t, Type t2, Type t3) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } public ContextMenu(string itemName, bool isValidateFunction) { } }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

    // The player calls the static methods carrying this attribute at start, as the engine does.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}
