// Stand-in for Zenject's DiContainer: bindings by contract type and id, looked up in this container and then
// its parents; constructor, field, property and method injection; instantiation of objects, components and
// prefabs (injected before their Awake).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// Queues Bind statements until a lookup or the context's install flushes them, then answers
    /// each request described by an InjectContext (contract, id, optionality, source, target type)
    /// by searching this container and then its parents, nearest first. A WhenInjectedInto binding
    /// wins over unconditional ones, and a list or array type collects every match when nothing is
    /// bound to it directly. Provide finds or makes a binding's instances and caches them per
    /// binding, setting the cache before member injection so that circular field and method
    /// injection resolves. Extra arguments fill matching members before the container does, and
    /// each one must be used. Components and prefab copies are injected before their deferred
    /// Awake.
    /// </summary>
    internal sealed class InjectContext
    {
        public Type MemberType;
        public object Id;
        public bool Optional;
        public InjectSources Source;
        public Type ObjectType;   // the type of the object being injected into (for WhenInjectedInto)
        public string MemberName; // e.g. "field 'foo'"

        public InjectContext(Type memberType, object id, bool optional, InjectSources source, Type objectType, string memberName)
        {
            MemberType = memberType; Id = id; Optional = optional; Source = source; ObjectType = objectType; MemberName = memberName;
        }
    }

    public class DiContainer
    {
        /// <summary>
        /// This stub keeps one parent. Zenject's DiContainer can also be built with several parent
        /// containers and searches all of them.
        /// </summary>
        private readonly DiContainer parent;
        internal Context context;
        private readonly List<Binding> bindings = new List<Binding>();
        private readonly List<Binding> pending = new List<Binding>();
        // Objects (a context's scene components) injected when first handed out, or at the end of the install.
        private readonly List<object> lazyInject = new List<object>();
        private ZenjectSceneLoader sceneLoader;

        [ThreadStatic] private static List<Type> building;

        public DiContainer() : this(null) { }
        public DiContainer(DiContainer parentContainer) { parent = parentContainer; }

        public DiContainer CreateSubContainer() => new DiContainer(this);

        // ---- Binding ----

        private Binding StartBinding(Type concrete, IEnumerable<Type> contracts)
        {
            var b = new Binding { Container = this, Concrete = concrete };
            b.Contracts.AddRange(contracts.Distinct());
            pending.Add(b);
            return b;
        }

        public BindingBuilder<TContract> Bind<TContract>() => new BindingBuilder<TContract>(StartBinding(typeof(TContract), new[] { typeof(TContract) }));

        public BindingBuilder<TContract> BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        public BindingBuilder<T> BindInterfacesAndSelfTo<T>() =>
            new BindingBuilder<T>(StartBinding(typeof(T), new[] { typeof(T) }.Concat(typeof(T).GetInterfaces())));

        public FactoryBindingBuilder<TValue> BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue> => BindFactoryOf<TValue>(typeof(TFactory));
        public FactoryBindingBuilder<TValue> BindFactory<TParam1, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TValue> => BindFactoryOf<TValue>(typeof(TFactory));
        public FactoryBindingBuilder<TValue> BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TValue> => BindFactoryOf<TValue>(typeof(TFactory));
        public FactoryBindingBuilder<TValue> BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TValue> => BindFactoryOf<TValue>(typeof(TFactory));
        public FactoryBindingBuilder<TValue> BindFactory<TParam1, TParam2, TParam3, TParam4, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TValue> => BindFactoryOf<TValue>(typeof(TFactory));

        private FactoryBindingBuilder<TValue> BindFactoryOf<TValue>(Type factoryType)
        {
            var b = StartBinding(factoryType, new[] { factoryType });
            b.Source = Source.Factory;
            b.FactoryValueType = typeof(TValue);
            return new FactoryBindingBuilder<TValue>(b);
        }

        internal void BindContextInstance(Context ctx)
        {
            var b = StartBinding(ctx.GetType(), new[] { typeof(Context), ctx.GetType() });
            b.Source = Source.Instance;
            b.Instance = ctx;
        }

        // Makes pending Bind statements visible (IfNotBound ones are dropped for contracts already bound).
        internal void FlushBindings()
        {
            if (pending.Count == 0) return;
            var list = pending.ToList();
            pending.Clear();
            foreach (var b in list)
            {
                if (b.IfNotBound) b.Contracts.RemoveAll(c => HasBindingId(c, b.Id));
                if (b.Contracts.Count > 0) bindings.Add(b);
            }
        }

        public bool HasBindingId(Type contract, object id)
        {
            for (var c = this; c != null; c = c.parent)
            {
                c.FlushBindings();
                if (c.bindings.Any(b => b.Contracts.Contains(contract) && Equals(b.Id, id))) return true;
            }
            return false;
        }

        // ---- Resolving ----

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));
        public object Resolve(Type contract) => ResolveId(contract, null);
        public TContract ResolveId<TContract>(object id) => (TContract)ResolveId(typeof(TContract), id);
        public object ResolveId(Type contract, object id) => ResolveContext(new InjectContext(contract, id, false, InjectSources.Any, null, null));

        public TContract TryResolve<TContract>() where TContract : class => (TContract)TryResolve(typeof(TContract));
        public object TryResolve(Type contract) => TryResolveId(contract, null);
        public object TryResolveId(Type contract, object id) => ResolveContext(new InjectContext(contract, id, true, InjectSources.Any, null, null));

        public List<TContract> ResolveAll<TContract>() => ResolveAll(typeof(TContract)).Cast<TContract>().ToList();
        public IList ResolveAll(Type contract) => ResolveAllInternal(new InjectContext(contract, null, true, InjectSources.Any, null, null));

        internal object ResolveContext(InjectContext ctx)
        {
            if (TryResolveSingle(ctx, out var value)) return value;
            if (ctx.Optional) return ctx.MemberType.IsValueType ? Activator.CreateInstance(ctx.MemberType) : null;
            throw Unresolved(ctx);
        }

        private ZenjectException Unresolved(InjectContext ctx)
        {
            var what = $"'{TypeName(ctx.MemberType)}'{(ctx.Id != null ? $" with id '{ctx.Id}'" : "")}";
            var into = ctx.ObjectType != null
                ? $" while injecting {ctx.MemberName ?? "a member"} of '{TypeName(ctx.ObjectType)}'"
                : $" (Container.Resolve{(ctx.MemberName != null ? ", " + ctx.MemberName : "")})";
            var where = ctx.Source == InjectSources.Any ? "" : $" (source: {ctx.Source})";
            return new ZenjectException($"Unable to resolve {what}{into}{where}: nothing is bound for it in this container{(context != null ? $" ({context.GetType().Name} '{context.name}')" : "")} or its parents.{Graph()}");
        }

        private static string Graph() =>
            building != null && building.Count > 1 ? " Object graph: " + string.Join(" -> ", building.Select(TypeName)) : "";

        private IEnumerable<DiContainer> Containers(InjectSources source)
        {
            if (source == InjectSources.Local) { yield return this; yield break; }
            if (source == InjectSources.Parent) { if (parent != null) yield return parent; yield break; }
            for (var c = source == InjectSources.AnyParent ? parent : this; c != null; c = c.parent) yield return c;
        }

        private bool TryResolveSingle(InjectContext ctx, out object value)
        {
            value = null;
            if (ctx.MemberType == typeof(DiContainer) && ctx.Id == null) { value = this; return true; }
            foreach (var c in Containers(ctx.Source))
            {
                c.FlushBindings();
                var matches = c.bindings.Where(b => b.Matches(ctx.MemberType, ctx.Id, ctx.ObjectType)).ToList();
                if (matches.Count == 0) continue;
                if (matches.Count > 1)
                {
                    // A binding with a WhenInjectedInto condition wins over unconditional ones.
                    var conditional = matches.Where(m => m.WhenInjectedInto != null).ToList();
                    if (conditional.Count != 1)
                        throw new ZenjectException($"Found multiple bindings for '{TypeName(ctx.MemberType)}'{(ctx.Id != null ? $" with id '{ctx.Id}'" : "")}"
                            + $"{(ctx.ObjectType != null ? $" while injecting {ctx.MemberName} of '{TypeName(ctx.ObjectType)}'" : "")} in one container"
                            + $" ({string.Join("; ", matches.Select(m => DescribeSource(m)))}). Use ResolveAll / List<T>, or an id.{Graph()}");
                    matches = conditional;
                }
                var instances = c.Provide(matches[0], ctx);
                if (instances.Count == 1) { value = instances[0]; return true; }
                if (instances.Count == 0) return false;
                throw new ZenjectException($"Binding for '{TypeName(ctx.MemberType)}' gave {instances.Count} instances where one was needed.{Graph()}");
            }
            var element = ListElementType(ctx.MemberType);
            if (element != null)
            {
                var all = ResolveAllInternal(new InjectContext(element, ctx.Id, true, ctx.Source, ctx.ObjectType, ctx.MemberName));
                value = ctx.MemberType.IsArray ? ToArray(all, element) : all;
                return true;
            }
            if (ctx.MemberType == typeof(ZenjectSceneLoader) && ctx.Id == null)
            {
                var root = this;
                while (root.parent != null) root = root.parent;
                value = root.sceneLoader ??= new ZenjectSceneLoader();
                return true;
            }
            return false;
        }

        private static string DescribeSource(Binding b) =>
            $"{(b.Concrete != null ? TypeName(b.Concrete) : "?")} {b.Source}{(b.WhenInjectedInto != null ? " when injected into " + string.Join("/", b.WhenInjectedInto.Select(TypeName)) : "")}";

        private static Type ListElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (!t.IsGenericType) return null;
            var def = t.GetGenericTypeDefinition();
            return def == typeof(List<>) || def == typeof(IList<>) || def == typeof(IEnumerable<>) || def == typeof(IReadOnlyList<>)
                || def == typeof(ICollection<>) || def == typeof(IReadOnlyCollection<>) ? t.GetGenericArguments()[0] : null;
        }

        private static Array ToArray(IList list, Type element)
        {
            var arr = Array.CreateInstance(element, list.Count);
            list.CopyTo(arr, 0);
            return arr;
        }

        // All instances of every matching binding, this container's first, then its parents'.
        private IList ResolveAllInternal(InjectContext ctx)
        {
            var result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ctx.MemberType));
            foreach (var c in Containers(ctx.Source))
            {
                c.FlushBindings();
                foreach (var b in c.bindings.Where(b => b.Matches(ctx.MemberType, ctx.Id, ctx.ObjectType)).ToList())
                    foreach (var o in c.Provide(b, ctx)) result.Add(o);
            }
            return result;
        }

        // The local bindings of a contract, one by one (a context's IInitializables, IDisposables...).
        internal IEnumerable<Binding> LocalBindingsOf(Type contract)
        {
            FlushBindings();
            return bindings.Where(b => b.Matches(contract, null, null)).ToList();
        }

        internal IEnumerable<Binding> NonLazyBindings()
        {
            FlushBindings();
            return bindings.Where(b => b.IsNonLazy).ToList();
        }

        internal List<object> ProvideForContext(Binding b, string why) =>
            Provide(b, new InjectContext(b.Contracts[0], b.Id, false, InjectSources.Local, null, why));

        // Gives the instances of a binding (made in the binding's own container), honouring its scope.
        internal List<object> Provide(Binding b, InjectContext ctx)
        {
            if (b.HasCache)
            {
                foreach (var o in b.Cache) LazyInjectIfQueued(o);
                return b.Cache;
            }
            List<object> made;
            switch (b.Source)
            {
                case Source.Instance:
                    made = new List<object> { b.Instance };
                    break;
                case Source.ComponentInHierarchy:
                {
                    var found = HierarchyComponents(b.Concrete, b.IncludeInactive).FirstOrDefault();
                    if (found == null)
                    {
                        if (ctx.Optional) return new List<object>();
                        throw new ZenjectException($"FromComponentInHierarchy: no component '{TypeName(b.Concrete)}' in the hierarchy of {DescribeSearch()}"
                            + $" (for {b.Describe()}{(ctx.ObjectType != null ? $", injecting {ctx.MemberName} of '{TypeName(ctx.ObjectType)}'" : "")}).{Graph()}");
                    }
                    made = new List<object> { found };
                    break;
                }
                case Source.ComponentsInHierarchy:
                    made = HierarchyComponents(b.Concrete, b.IncludeInactive).Cast<object>().ToList();
                    break;
                default:
                    made = Create(b, ctx);
                    break;
            }
            if (b.Caches) { b.Cache = made; b.HasCache = true; }
            foreach (var o in made) LazyInjectIfQueued(o);
            return made;
        }

        private List<object> Create(Binding b, InjectContext ctx)
        {
            if (b.Creating)
                throw new ZenjectException($"Circular dependency: '{TypeName(b.Concrete)}' ({b.Describe()}) is needed while it is being built.{Graph()}");
            b.Creating = true;
            try
            {
                Action<object> onCreated = o => { if (b.Caches) { b.Cache = new List<object> { o }; b.HasCache = true; } };
                var args = new List<TypedArg>(b.Args);
                switch (b.Source)
                {
                    case Source.New:
                        return new List<object> { InstantiateInternal(b.Concrete, args, onCreated, ctx) };
                    case Source.Factory:
                        return new List<object> { InstantiateInternal(b.Concrete, args, o =>
                        {
                            if (!(o is IPlaceholderFactory f)) throw new ZenjectException($"BindFactory needs a PlaceholderFactory type, not '{TypeName(b.Concrete)}'.");
                            f.Setup(this, b.FactoryValueType);
                            onCreated(o);
                        }, ctx) };
                    case Source.NewComponentOnNewGameObject:
                        return new List<object> { NewComponentOnNewGameObject(b.Concrete, args, onCreated) };
                    case Source.ComponentInNewPrefab:
                        return new List<object> { InstantiatePrefabInternal(b.Prefab, null, b.Concrete, args, onCreated) };
                    default:
                        throw new InvalidOperationException(b.Source.ToString());
                }
            }
            finally { b.Creating = false; }
        }

        // ---- Injection ----

        public void Inject(object injectable) => Inject(injectable, null);

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) throw new ZenjectException("Inject was given null.");
            for (var c = this; c != null; c = c.parent) c.lazyInject.Remove(injectable);
            var args = TypedArg.FromObjects(extraArgs);
            InjectMembers(injectable, args);
            CheckArgsUsed(args, injectable.GetType());
        }

        // Queues a (scene) object for injection: it's injected when first handed out, or by the context's install.
        public void QueueForInject(object instance)
        {
            if (!lazyInject.Contains(instance)) lazyInject.Add(instance);
        }

        internal void InjectQueued()
        {
            while (lazyInject.Count > 0)
            {
                var o = lazyInject[0];
                lazyInject.RemoveAt(0);
                try { InjectMembers(o, new List<TypedArg>()); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void LazyInjectIfQueued(object o)
        {
            if (o == null) return;
            for (var c = this; c != null; c = c.parent)
                if (c.lazyInject.Remove(o)) { c.InjectMembers(o, new List<TypedArg>()); return; }
        }

        private void InjectMembers(object obj, List<TypedArg> args)
        {
            var type = obj.GetType();
            var plan = InjectPlan.For(type);
            if (plan.Members.Count == 0 && plan.Methods.Count == 0) return;
            Push(type);
            try
            {
                foreach (var (spec, set) in plan.Members)
                    if (TryResolveMember(spec, type, args, out var v)) set(obj, v);
                foreach (var (method, ps) in plan.Methods)
                {
                    var values = ps.Select(p => TryResolveMember(p, type, args, out var v) ? v : p.Fallback()).ToArray();
                    Invoke(() => method.Invoke(obj, values));
                }
            }
            finally { Pop(); }
        }

        private bool TryResolveMember(InjectSpec spec, Type objectType, List<TypedArg> args, out object value)
        {
            for (int i = 0; i < args.Count; i++)
            {
                if (!spec.Type.IsAssignableFrom(args[i].Type)) continue;
                value = args[i].Value;
                args.RemoveAt(i);
                return true;
            }
            var ctx = new InjectContext(spec.Type, spec.Id, spec.Optional, spec.Source, objectType, spec.Name);
            if (TryResolveSingle(ctx, out value)) return true;
            if (spec.Optional) return false;
            throw Unresolved(ctx);
        }

        private static void CheckArgsUsed(List<TypedArg> args, Type type)
        {
            if (args.Count > 0)
                throw new ZenjectException($"Arguments of type {string.Join(", ", args.Select(a => "'" + TypeName(a.Type) + "'"))} were passed to '{TypeName(type)}' but no constructor parameter or [Inject] member takes them.");
        }

        private static void Push(Type t)
        {
            building ??= new List<Type>();
            if (building.Count >= 100) throw new ZenjectException("Object graph too deep (circular dependency?)." + Graph());
            building.Add(t);
        }
        private static void Pop() => building.RemoveAt(building.Count - 1);

        private static object Invoke(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // ---- Instantiation ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T), null);
        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);
        public object Instantiate(Type concreteType) => Instantiate(concreteType, null);
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs) =>
            InstantiateInternal(concreteType, TypedArg.FromObjects(extraArgs), null, null);

        internal object InstantiateInternal(Type type, List<TypedArg> args, Action<object> onCreated, InjectContext requester)
        {
            if (typeof(Component).IsAssignableFrom(type))
                throw new ZenjectException($"'{TypeName(type)}' is a component: use InstantiateComponent, FromNewComponentOnNewGameObject or FromComponentInHierarchy.");
            if (type.IsAbstract || type.IsInterface)
                throw new ZenjectException($"Can't instantiate '{TypeName(type)}': it is abstract or an interface (bind it with To<Concrete>())"
                    + $"{(requester?.ObjectType != null ? $" while injecting {requester.MemberName} of '{TypeName(requester.ObjectType)}'" : "")}.{Graph()}");
            var plan = InjectPlan.For(type);
            object obj;
            Push(type);
            try
            {
                if (typeof(ScriptableObject).IsAssignableFrom(type)) obj = ScriptableObject.CreateInstance(type);
                else if (plan.Constructor == null) obj = Activator.CreateInstance(type);
                else
                {
                    var values = plan.ConstructorParams.Select(p => TryResolveMember(p, type, args, out var v) ? v : p.Fallback()).ToArray();
                    obj = Invoke(() => plan.Constructor.Invoke(values));
                }
            }
            finally { Pop(); }
            onCreated?.Invoke(obj);
            InjectMembers(obj, args);
            CheckArgsUsed(args, type);
            return obj;
        }

        public TComponent InstantiateComponent<TComponent>(GameObject gameObject) where TComponent : Component =>
            (TComponent)InstantiateComponent(typeof(TComponent), gameObject, null);
        public TComponent InstantiateComponent<TComponent>(GameObject gameObject, IEnumerable<object> extraArgs) where TComponent : Component =>
            (TComponent)InstantiateComponent(typeof(TComponent), gameObject, extraArgs);

        public Component InstantiateComponent(Type componentType, GameObject gameObject, IEnumerable<object> extraArgs = null)
        {
            var args = TypedArg.FromObjects(extraArgs);
            return CreatingObjects(() =>
            {
                var c = gameObject.AddComponent(componentType);
                InjectMembers(c, args);
                CheckArgsUsed(args, componentType);
                return c;
            });
        }

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null);
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform) =>
            InstantiatePrefabInternal(prefab, parentTransform, null, new List<TypedArg>(), null).gameObject;

        /// <summary>
        /// The copy is made and injected under the parent first, and only then moved, so its
        /// [Inject] members and methods see the prefab's own placement. Zenject instead creates the
        /// copy at the given position and rotation.
        /// </summary>
        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            var go = InstantiatePrefab(prefab, parentTransform);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go;
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform) => InstantiatePrefabForComponent<T>(prefab, parentTransform, null);
        public T InstantiatePrefabForComponent<T>(Object prefab, IEnumerable<object> extraArgs) => InstantiatePrefabForComponent<T>(prefab, null, extraArgs);

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs) =>
            (T)(object)InstantiatePrefabInternal(prefab, parentTransform, typeof(T), TypedArg.FromObjects(extraArgs), null);

        // Copies the prefab (under parent, else the context's default place), injects every MonoBehaviour of the copy
        // (extra arguments go to the wanted component) and only then lets them awake. Returns the wanted component,
        // or the copy's transform when none is wanted.
        private Component InstantiatePrefabInternal(Object prefab, Transform parentTransform, Type wanted, List<TypedArg> args, Action<object> onCreated)
        {
            var source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (source == null) throw new ZenjectException($"InstantiatePrefab was given {(ReferenceEquals(prefab, null) ? "null" : "a destroyed object")} as prefab.");
            return CreatingObjects(() =>
            {
                var copy = Object.Instantiate(source, parentTransform != null ? parentTransform : DefaultParent);
                Component target = copy.transform;
                if (wanted != null)
                {
                    target = copy.GetComponentInChildren(wanted, true);
                    if (target == null) throw new ZenjectException($"Prefab '{source.name}' has no component '{TypeName(wanted)}'.");
                }
                onCreated?.Invoke(target);
                foreach (var mb in copy.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (mb is Context) continue;
                    InjectMembers(mb, mb == target ? args : new List<TypedArg>());
                }
                CheckArgsUsed(args, wanted ?? typeof(GameObject));
                return target;
            });
        }

        private Component NewComponentOnNewGameObject(Type type, List<TypedArg> args, Action<object> onCreated) =>
            CreatingObjects(() =>
            {
                var go = new GameObject(type.Name);
                if (DefaultParent != null) go.transform.SetParent(DefaultParent, false);
                var c = go.AddComponent(type);
                onCreated?.Invoke(c);
                InjectMembers(c, args);
                CheckArgsUsed(args, type);
                return c;
            });

        // Objects made meanwhile go to the context's scene and wait for their Awake until injected.
        private T CreatingObjects<T>(Func<T> make)
        {
            Lifecycle.BeginDefer();
            var previous = SceneManager.building;
            var scene = CreationScene;
            if (scene != null) SceneManager.building = scene;
            try { return make(); }
            finally
            {
                SceneManager.building = previous;
                Lifecycle.EndDefer();
            }
        }

        private Context SearchContext
        {
            get
            {
                for (var c = this; c != null; c = c.parent)
                    if (c.context != null) return c.context;
                return null;
            }
        }

        private Scene CreationScene
        {
            get
            {
                var ctx = SearchContext;
                if (ctx is ProjectContext) return SceneManager.DontDestroyOnLoadScene;
                return ctx != null && ctx ? ctx.gameObject.scene : null;
            }
        }

        private Transform DefaultParent => SearchContext is ProjectContext pc && pc ? pc.transform : null;

        private string DescribeSearch()
        {
            var ctx = SearchContext;
            if (ctx is SceneContext sc) return $"scene '{sc.gameObject.scene?.name}'";
            if (ctx is ProjectContext) return "the ProjectContext";
            return "the loaded scenes";
        }

        private IEnumerable<Component> HierarchyComponents(Type type, bool includeInactive)
        {
            var ctx = SearchContext;
            IEnumerable<GameObject> roots;
            if (ctx is ProjectContext pc) roots = pc ? new[] { pc.gameObject } : Array.Empty<GameObject>();
            else if (ctx != null && ctx) roots = ctx.gameObject.scene?.GetRootGameObjects() ?? new[] { ctx.transform.root.gameObject };
            else roots = SceneManager.AllLiveRootObjects();
            return roots.SelectMany(r => r.GetComponentsInChildren(type, includeInactive)).ToList();
        }

        internal static string TypeName(Type t)
        {
            if (t == null) return "null";
            if (t.IsArray) return TypeName(t.GetElementType()) + "[]";
            var name = t.IsNested ? TypeName(t.DeclaringType) + "." + t.Name : t.Name;
            if (!t.IsGenericType) return name;
            var tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);
            var args = t.GetGenericArguments().Skip(t.IsNested ? t.DeclaringType.GetGenericArguments().Length : 0);
            return $"{name}<{string.Join(", ", args.Select(TypeName))}>";
        }
    }
}
