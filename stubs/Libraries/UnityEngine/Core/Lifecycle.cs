// Stand-in for the Unity engine's MonoBehaviour messages: Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy, called as Unity calls them (any access level; async ones too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    public static class Lifecycle
    {
        private sealed class State
        {
            public bool awoken, started, enabledCalled;
        }

        private static readonly Dictionary<Behaviour, State> states = new Dictionary<Behaviour, State>();
        private static readonly List<Behaviour> order = new List<Behaviour>();
        private static readonly List<Component> deferred = new List<Component>();
        private static readonly HashSet<Behaviour> awakening = new HashSet<Behaviour>();
        private static int deferDepth;
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        // While deferred, new components wait for their Awake (a scene being built, a prefab being injected).
        public static void BeginDefer() => deferDepth++;

        public static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = deferred.ToList();
            deferred.Clear();
            foreach (var c in list.OrderBy(ExecutionOrder)) // OrderBy is stable
                if (c is Behaviour b && !c.destroyed && states.TryGetValue(b, out var s) && !s.awoken && b.gameObject.activeInHierarchy)
                    AwakeAndEnable(b, s);
        }

        private static int ExecutionOrder(Component c) => c.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static bool IsAwakening(Behaviour b) => awakening.Contains(b);
        internal static bool HasPendingStarts => order.Any(b => states.TryGetValue(b, out var s) && s.awoken && !s.started && b.isActiveAndEnabled);

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is Behaviour b)) return;
            var s = new State();
            states[b] = s;
            order.Add(b);
            if (deferDepth > 0) { deferred.Add(c); return; }
            if (b.gameObject.activeInHierarchy) AwakeAndEnable(b, s);
        }

        // Registers a component copied by Instantiate; its Awake follows the same rules.
        internal static void OnComponentCopied(Component c) => OnComponentAdded(c);

        private static void AwakeAndEnable(Behaviour b, State s)
        {
            if (!s.awoken)
            {
                s.awoken = true;
                awakening.Add(b);
                try { InvokeMessage(b, "Awake"); }
                finally { awakening.Remove(b); }
            }
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !s.enabledCalled)
            {
                s.enabledCalled = true;
                InvokeMessage(b, "OnEnable");
            }
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool active, bool childrenToo = true)
        {
            var behaviours = childrenToo
                ? go.GetComponentsInChildren<Behaviour>(true)
                : go.GetComponents<Behaviour>();
            foreach (var b in behaviours)
            {
                if (b.destroyed || !states.TryGetValue(b, out var s)) continue;
                if (active)
                {
                    if (!b.gameObject.activeInHierarchy) continue;
                    if (deferDepth > 0 && !s.awoken) { if (!deferred.Contains(b)) deferred.Add(b); continue; }
                    AwakeAndEnable(b, s);
                }
                else if (s.enabledCalled && !b.gameObject.activeInHierarchy)
                {
                    s.enabledCalled = false;
                    InvokeMessage(b, "OnDisable");
                    if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b, bool value)
        {
            if (!states.TryGetValue(b, out var s)) return;
            if (value)
            {
                if (deferDepth > 0 && !s.awoken) return;
                AwakeAndEnable(b, s);
            }
            else if (s.enabledCalled)
            {
                s.enabledCalled = false;
                InvokeMessage(b, "OnDisable");
            }
        }

        internal static void OnComponentDestroyed(Component c, bool wasActive = true)
        {
            if (!(c is Behaviour b) || !states.TryGetValue(b, out var s)) return;
            if (s.enabledCalled) { s.enabledCalled = false; InvokeMessage(b, "OnDisable"); }
            if (s.awoken) InvokeMessage(b, "OnDestroy");
            if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
            states.Remove(b);
            order.Remove(b);
            deferred.Remove(b);
        }

        internal static void RunStartsAndUpdates()
        {
            // Start, Update and LateUpdate run in the order the components were registered here,
            // with DefaultExecutionOrder left out, while Unity applies script execution order to
            // these calls as well.
            var snapshot = order.ToArray();
            foreach (var b in snapshot)
            {
                if (!states.TryGetValue(b, out var s) || !s.awoken || s.started || !b.isActiveAndEnabled) continue;
                s.started = true;
                InvokeMessage(b, "Start");
            }
            foreach (var b in snapshot)
            {
                if (!states.TryGetValue(b, out var s) || !s.started || !b.isActiveAndEnabled) continue;
                InvokeMessage(b, "Update");
            }
        }

        internal static void RunLateUpdates()
        {
            foreach (var b in order.ToArray())
            {
                if (!states.TryGetValue(b, out var s) || !s.started || !b.isActiveAndEnabled) continue;
                InvokeMessage(b, "LateUpdate");
            }
        }

        internal static void Clear()
        {
            states.Clear();
            order.Clear();
            deferred.Clear();
            deferDepth = 0;
        }

        // Calls a message method (searched up the class chain, any access), logging what it throws as Unity does.
        // A Start that returns IEnumerator runs as a coroutine.
        public static void InvokeMessage(object target, string method)
        {
            var m = FindMessage(target.GetType(), method);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
            catch (Exception e) { Debug.LogException(e, target as Object); }
        }

        private static MethodInfo FindMessage(Type type, string method)
        {
            var key = (type, method);
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 0 && !x.IsAbstract);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }
    }
}
