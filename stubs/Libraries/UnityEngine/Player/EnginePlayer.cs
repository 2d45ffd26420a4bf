// Stand-in for the Unity player: starts the program on its first scene and takes commands, one a line
// (tree, click, drag, type, toggle, select, wait, scene, quit); after each command it runs frames until the
// program is idle (or a bound of virtual time passes) and prints what happens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class EnginePlayer
    {
        // Virtual seconds a command may run before the player stops waiting for the program to be idle.
        public static float CommandBound = 30f;

        // Other stand-ins describe their components in `tree` (return null when there's nothing to say).
        public static readonly List<Func<Component, string>> Describers = new List<Func<Component, string>>();

        // Other stand-ins act on `click`/`select` for their components (return true when handled).
        public static readonly List<Func<GameObject, bool>> ClickHandlers = new List<Func<GameObject, bool>>();
        public static readonly List<Func<GameObject, int, bool>> SelectHandlers = new List<Func<GameObject, int, bool>>();

        // A command the player doesn't know goes here (the in-game console); null means unknown.
        public static Func<string, string> FallbackCommand;

        private readonly TextWriter output;

        public EnginePlayer(TextWriter output = null)
        {
            this.output = output ?? TextWriter.Null;
        }

        // Starts the program anew: clears the engine, runs the start-up hooks and loads the first scene.
        public void Start(string firstScene)
        {
            EngineLoop.AttachToCurrentThread();
            EngineLoop.Reset();
            Application.ResetQuit();
            PlayerPrefs.Reload();
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadScene(firstScene);
            EngineLoop.RunUntilIdle(CommandBound);
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
            EngineLoop.RunUntilIdle(CommandBound);
            output.WriteLine("scene: " + CurrentScene);
        }

        public static string CurrentScene => SceneManager.GetActiveScene()?.name;

        private static void RunInitializers(RuntimeInitializeLoadType when)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || asm.FullName.StartsWith("System") || asm.FullName.StartsWith("Microsoft")) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || m.GetParameters().Length != 0) continue;
                    // Every load type other than AfterSceneLoad runs in this one pass before the
                    // first scene, in assembly and declaration order. Unity instead runs
                    // SubsystemRegistration, AfterAssembliesLoaded and BeforeSplashScreen in their
                    // own earlier phases.
                    bool early = a.loadType != RuntimeInitializeLoadType.AfterSceneLoad;
                    if (early != (when == RuntimeInitializeLoadType.BeforeSceneLoad)) continue;
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
        }

        // Reads commands until `quit` or the end of the input.
        public void Run(TextReader input)
        {
            string line;
            while (!Application.QuitRequested && (line = input.ReadLine()) != null)
                if (!Execute(line)) break;
        }

        // Runs one command; false after `quit`.
        public bool Execute(string line)
        {
            var args = Split(line);
            if (args.Count == 0) return true;
            var before = CurrentScene;
            string result;
            try { result = Dispatch(args, line); }
            catch (Exception e) { result = "error: " + e.Message; }
            if (result == null) return false;
            if (result.Length > 0) output.WriteLine(result);
            if (CurrentScene != before) output.WriteLine("scene: " + CurrentScene);
            output.Flush();
            return true;
        }

        private string Dispatch(List<string> args, string line)
        {
            string Arg(int i) => i < args.Count ? args[i] : throw new ArgumentException("missing argument");
            switch (args[0].ToLowerInvariant())
            {
                case "quit":
                case "exit":
                    Application.Quit();
                    return null;
                case "scene":
                    return "scene: " + CurrentScene;
                case "tree":
                    return Tree();
                case "wait":
                    EngineLoop.RunFor(float.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture));
                    EngineLoop.RunUntilIdle(CommandBound);
                    return "";
                case "click":
                    return Settle(Click(Arg(1)));
                case "drag":
                    return Settle(Drag(Arg(1), float.Parse(Arg(2), System.Globalization.CultureInfo.InvariantCulture), float.Parse(Arg(3), System.Globalization.CultureInfo.InvariantCulture)));
                case "type":
                    return Settle(Type(Arg(1), string.Join(" ", args.Skip(2))));
                case "toggle":
                    return Settle(Toggle(Arg(1)));
                case "select":
                    return Settle(Select(Arg(1), int.Parse(Arg(2))));
                default:
                    // Anything else is typed at the in-game console.
                    var r = FallbackCommand != null ? FallbackCommand(line.Trim())
                        : RuntimeConsole.Console.Execute(line.Trim()) ? "ok" : "error: console command failed";
                    return r == null ? "error: unknown command " + args[0] : Settle(r);
            }
        }

        private static string Settle(string result)
        {
            EngineLoop.RunUntilIdle(CommandBound);
            return result;
        }

        public static List<string> Split(string line)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(ch) && !quoted) { if (any) list.Add(sb.ToString()); sb.Clear(); any = false; continue; }
                sb.Append(ch);
                any = true;
            }
            if (any) list.Add(sb.ToString());
            return list;
        }

        // ---- finding objects ----

        public static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (var root in SceneManager.AllLiveRootObjects())
                foreach (var go in Walk(root))
                    yield return go;
        }

        private static IEnumerable<GameObject> Walk(GameObject go)
        {
            if (!go.activeInHierarchy) yield break;
            yield return go;
            foreach (var child in go.transform.Children.ToList())
                foreach (var g in Walk(child.gameObject))
                    yield return g;
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Add(t.name);
            parts.Reverse();
            return string.Join("/", parts);
        }

        // An active object by its full path, else the first whose path ends with "/PATH"; "PATH#N" takes the
        // N-th (from 0) of the objects with that path.
        public static GameObject Find(string path)
        {
            int nth = 0, hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
            path = path.Trim('/');
            var all = ActiveObjects().ToList();
            var exact = all.Where(g => PathOf(g) == path).ToList();
            var matches = exact.Count > 0 ? exact : all.Where(g => PathOf(g).EndsWith("/" + path, StringComparison.Ordinal)).ToList();
            return nth < matches.Count ? matches[nth] : throw new ArgumentException("no active object at " + path);
        }

        // ---- acting ----

        public string Click(string path)
        {
            var go = Find(path);
            foreach (var h in ClickHandlers)
                if (h(go)) return "clicked " + PathOf(go);
            var selectable = go.GetComponent<UI.Selectable>();
            if (selectable != null && !selectable.IsInteractable()) return "not interactable: " + PathOf(go);
            return UI.PointerClick.Click(go) ? "clicked " + PathOf(go) : "nothing to click at " + PathOf(go);
        }

        // Presses on the object, moves the pointer by (dx, dy) screen pixels in steps of 10 at most, a frame each, and releases.
        public string Drag(string path, float dx, float dy)
        {
            var go = Find(path);
            var delta = new Vector2(dx, dy);
            return UI.PointerClick.Drag(go, delta, (int)Math.Ceiling(delta.magnitude / 10f)) ? "dragged " + PathOf(go) : "nothing to drag at " + PathOf(go);
        }

        public string Toggle(string path)
        {
            var go = Find(path);
            var toggle = go.GetComponent<UI.Toggle>() ?? throw new ArgumentException("no toggle at " + path);
            if (!toggle.IsInteractable() || !UI.PointerClick.Click(go)) return "not interactable: " + PathOf(go);
            return $"toggled {PathOf(go)} {(toggle.isOn ? "on" : "off")}";
        }

        public string Type(string path, string text)
        {
            var go = Find(path);
            return UI.PointerClick.Type(go, text) ? $"typed into {PathOf(go)}" : "not interactable: " + PathOf(go);
        }

        public string Select(string path, int index)
        {
            var go = Find(path);
            foreach (var h in SelectHandlers)
                if (h(go, index)) return $"selected {index} in {PathOf(go)}";
            var better = go.GetComponent<BetterUnityDropdown.BetterDropdown>();
            if (better != null) { better.Select(index); return $"selected {index} in {PathOf(go)}"; }
            return UI.PointerClick.Select(go, index) ? $"selected {index} in {PathOf(go)}" : "not selectable: " + PathOf(go);
        }

        // ---- describing ----

        public static string Tree()
        {
            var sb = new StringBuilder();
            foreach (var go in ActiveObjects())
            {
                var notes = new List<string>();
                foreach (var c in go.GetComponents<Component>())
                {
                    var d = Describe(c);
                    if (!string.IsNullOrEmpty(d)) notes.Add(d);
                }
                sb.Append(PathOf(go));
                if (notes.Count > 0) sb.Append("  ").Append(string.Join(" ", notes));
                sb.AppendLine();
            }
            return sb.ToString().TrimEnd();
        }

        private static string Describe(Component c)
        {
            foreach (var d in Describers)
            {
                var s = d(c);
                if (s != null) return s;
            }
            switch (c)
            {
                case UI.Button b: return b.IsInteractable() ? "[button]" : "[button disabled]";
                case UI.Toggle t: return $"[toggle {(t.isOn ? "on" : "off")}{(t.IsInteractable() ? "" : " disabled")}]";
                case TMPro.TMP_InputField f: return $"[input \"{f.text}\"{(f.interactable ? "" : " disabled")}]";
                case UI.InputField f: return $"[input \"{f.text}\"{(f.interactable ? "" : " disabled")}]";
                case TMPro.TMP_Dropdown d: return $"[dropdown {d.value}/{d.options.Count}{(d.options.Count > d.value && d.value >= 0 ? " \"" + d.options[d.value].text + "\"" : "")}]";
                case UI.Dropdown d: return $"[dropdown {d.value}/{d.options.Count}{(d.options.Count > d.value && d.value >= 0 ? " \"" + d.options[d.value].text + "\"" : "")}]";
                case TMPro.TMP_Text t: return string.IsNullOrEmpty(t.text) ? null : Quote(t.text);
                case UI.Text t: return string.IsNullOrEmpty(t.text) ? null : Quote(t.text);
                default: return null;
            }
        }

        private static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";
    }
}
