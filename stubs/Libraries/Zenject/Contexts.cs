// Stand-in for Zenject's contexts and installers: ProjectContext (one container for the whole program, built
// from the game's project installers), SceneContext (a child container per scene, injecting the scene before
// its Awake), MonoInstaller / Installer<T>, and the kernel that calls IInitializable, ITickable,
// ILateTickable and IDisposable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual bool IsEnabled => enabled;

        public virtual void InstallBindings() { }
    }

    public abstract class InstallerBase
    {
        [Inject] protected DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
    }

    public abstract class Context : MonoBehaviour
    {
        // The MonoInstallers to run, in order (the scene catalogue sets them).
        public IEnumerable<MonoInstaller> Installers { get; set; }

        public abstract DiContainer Container { get; }

        internal readonly List<IInitializable> initializables = new List<IInitializable>();
        internal readonly List<ITickable> tickables = new List<ITickable>();
        internal readonly List<ILateTickable> lateTickables = new List<ILateTickable>();
        internal readonly List<IDisposable> disposables = new List<IDisposable>();
        internal bool installed, initialized, disposed;

        // Binds the context, queues the MonoBehaviours under roots for injection, runs the extra bindings and the
        // installers (each injected first), injects the queued objects, makes the NonLazy bindings and gathers the
        // kernel's objects. Errors are logged and the install goes on, so that one run shows them all.
        internal void RunInstall(DiContainer container, IEnumerable<MonoInstaller> installers, Action<DiContainer> extraBindings, IEnumerable<GameObject> roots)
        {
            Kernel.EnsureHooks();
            container.context = this;
            container.BindContextInstance(this);
            var installerList = (installers ?? Enumerable.Empty<MonoInstaller>()).Where(i => !ReferenceEquals(i, null)).ToList();
            foreach (var root in roots)
            foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                if (!(mb is Context) && !(mb is MonoInstaller)) container.QueueForInject(mb);

            if (extraBindings != null) Guard(() => extraBindings(container));
            foreach (var installer in installerList)
            {
                if (!installer) { Debug.LogError($"[Zenject] A destroyed installer was given to {GetType().Name} '{name}'."); continue; }
                Guard(() =>
                {
                    container.Inject(installer);
                    installer.InstallBindings();
                });
            }
            Guard(container.FlushBindings);
            container.InjectQueued();
            foreach (var b in container.NonLazyBindings()) Guard(() => container.ProvideForContext(b, "NonLazy"));
            Gather(container, initializables);
            Gather(container, tickables);
            Gather(container, lateTickables);
            Gather(container, disposables);
            installed = true;
            Kernel.Register(this);
        }

        private static void Gather<T>(DiContainer container, List<T> into)
        {
            foreach (var b in container.LocalBindingsOf(typeof(T)))
                Guard(() =>
                {
                    foreach (var o in container.ProvideForContext(b, $"the kernel's {typeof(T).Name} list"))
                        if (o is T t && !into.Contains(t)) into.Add(t);
                });
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void RunInitialize()
        {
            initialized = true;
            foreach (var i in initializables.ToList())
            {
                try { i.Initialize(); }
                catch (Exception e)
                {
                    // As in Zenject, an exception stops this context's remaining initializations.
                    Debug.LogException(new ZenjectException($"Error while initializing IInitializable '{DiContainer.TypeName(i.GetType())}': {e.Message}", e));
                    return;
                }
            }
        }

        internal void RunDispose()
        {
            if (disposed) return;
            disposed = true;
            Kernel.Unregister(this);
            foreach (var d in disposables.ToList())
            {
                try { d.Dispose(); }
                catch (Exception e) { Debug.LogException(new ZenjectException($"Error while disposing '{DiContainer.TypeName(d.GetType())}': {e.Message}", e)); }
            }
        }

        protected virtual void OnDestroy() => RunDispose();
    }

    public class ProjectContext : Context
    {
        // Set by the program: adds the project's MonoInstaller components, in order, to the ProjectContext's GameObject.
        public static Action<GameObject> Builder;

        private static ProjectContext instance;
        private DiContainer container;

        public override DiContainer Container => container;

        public static bool HasInstance => instance != null;

        // Made on first access: the Builder's installers run, the context's own objects are injected, the NonLazy
        // bindings are made; IInitializables run at the next frame.
        public static ProjectContext Instance
        {
            get
            {
                if (instance == null) Create();
                return instance;
            }
        }

        private static void Create()
        {
            Kernel.EnsureHooks();
            Lifecycle.BeginDefer();
            var previous = SceneManager.building;
            try
            {
                GameObject go;
                SceneManager.building = SceneManager.DontDestroyOnLoadScene;
                try
                {
                    go = new GameObject("ProjectContext");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<ProjectContext>();
                    instance.container = new DiContainer { context = instance };
                    if (Builder != null)
                    {
                        try { Builder(go); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                }
                finally { SceneManager.building = previous; }
                var installers = (instance.Installers ?? Enumerable.Empty<MonoInstaller>()).Concat(go.GetComponents<MonoInstaller>()).Distinct();
                instance.RunInstall(instance.container, installers, null, new[] { go });
            }
            finally { Lifecycle.EndDefer(); }
        }

        protected override void OnDestroy()
        {
            if (ReferenceEquals(instance, this)) instance = null;
            base.OnDestroy();
        }

        internal static void ClearStatic() => instance = null;
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        private DiContainer container;

        public override DiContainer Container => container;

        private void Awake()
        {
            var project = ProjectContext.Instance;
            container = project.Container.CreateSubContainer();
            container.context = this;
            var scene = gameObject.scene;
            var extra = ZenjectSceneLoader.TakeExtraBindings(scene?.name);
            var roots = scene != null ? scene.GetRootGameObjects() : new[] { transform.root.gameObject };
            RunInstall(container, Installers ?? GetComponents<MonoInstaller>(), extra, roots);
        }
    }

    // Calls the contexts' IInitializables at the first frame after their install (before that frame's Start
    // messages), their ITickables after Update and ILateTickables after LateUpdate, while they live.
    internal static class Kernel
    {
        private static readonly List<Context> contexts = new List<Context>();
        private static bool hooked;

        public static void EnsureHooks()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.PreUpdate += InitializePending;
            EngineLoop.PostUpdate += Tick;
            EngineLoop.PostLateUpdate += LateTick;
            EngineLoop.BusySources.Add(() => contexts.Any(c => !c.initialized && c));
            EngineLoop.ResetHooks += Reset;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                // A scene loaded without a SceneContext drops the extra bindings that were left for it.
                if (!scene.GetRootGameObjects().Any(r => r.GetComponentInChildren<SceneContext>(true) != null))
                    ZenjectSceneLoader.TakeExtraBindings(scene.name);
            };
        }

        public static void Register(Context c) { if (!contexts.Contains(c)) contexts.Add(c); }
        public static void Unregister(Context c) => contexts.Remove(c);

        private static void InitializePending()
        {
            foreach (var c in contexts.ToList())
                if (!c.initialized && c) c.RunInitialize();
        }

        private static void Tick()
        {
            foreach (var c in contexts.ToList())
            {
                if (!c.initialized || !c || !c.isActiveAndEnabled) continue;
                foreach (var t in c.tickables.ToList())
                {
                    try { t.Tick(); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        private static void LateTick()
        {
            foreach (var c in contexts.ToList())
            {
                if (!c.initialized || !c || !c.isActiveAndEnabled) continue;
                foreach (var t in c.lateTickables.ToList())
                {
                    try { t.LateTick(); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        private static void Reset()
        {
            contexts.Clear();
            ProjectContext.ClearStatic();
            ZenjectSceneLoader.ClearExtraBindings();
        }
    }
}
