// Stand-in for Zenject's binding statements and their fluent binders (Bind<T>().To<U>().AsSingle()...).
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum Scope { Unset, Transient, Single, Cached }

    internal enum Source { New, Instance, ComponentInHierarchy, ComponentsInHierarchy, NewComponentOnNewGameObject, ComponentInNewPrefab, Factory }

    // An argument given with WithArguments, a factory's Create or Instantiate's extraArgs: matched to a
    // constructor parameter or [Inject] member by type, in order, each used once.
    internal struct TypedArg
    {
        public Type Type;
        public object Value;
        public TypedArg(Type type, object value) { Type = type; Value = value; }

        public static List<TypedArg> FromObjects(IEnumerable<object> values)
        {
            var list = new List<TypedArg>();
            if (values == null) return list;
            foreach (var v in values)
            {
                if (v == null) throw new ZenjectException("Extra arguments passed as objects can't be null (their type is unknown); use the typed overloads.");
                list.Add(new TypedArg(v.GetType(), v));
            }
            return list;
        }
    }

    // One Bind... statement: its contracts, id, how instances are made, scope, arguments and condition.
    internal sealed class Binding
    {
        public DiContainer Container;
        public readonly List<Type> Contracts = new List<Type>();
        public object Id;
        public Type Concrete;
        public Source Source = Source.New;
        public object Instance;
        public bool IncludeInactive = true;
        public Object Prefab;
        public Scope Scope;
        public readonly List<TypedArg> Args = new List<TypedArg>();
        public List<Type> WhenInjectedInto;
        public bool IsNonLazy, IfNotBound;
        public Type FactoryValueType;

        // Cache for AsSingle/AsCached (and instances); set as soon as an object is constructed, before its
        // members are injected, so that circular field/method injection resolves.
        public bool HasCache;
        public List<object> Cache;
        public bool Creating;

        public bool Caches => Source == Source.Instance || Scope == Scope.Single || Scope == Scope.Cached
            || (Source == Source.Factory && Scope != Scope.Transient);

        public bool Matches(Type contract, object id, Type objectType)
        {
            if (!Contracts.Contains(contract) || !Equals(Id, id)) return false;
            if (WhenInjectedInto == null) return true;
            return objectType != null && WhenInjectedInto.Any(t => t.IsAssignableFrom(objectType));
        }

        public string Describe() =>
            $"{string.Join(", ", Contracts.Select(DiContainer.TypeName))}{(Id != null ? $" (id '{Id}')" : "")}";
    }

    // What Bind<TContract>() and the other Bind methods return; each call refines the same statement.
    public class BindingBuilder<TContract>
    {
        internal readonly Binding binding;
        internal BindingBuilder(Binding binding) { this.binding = binding; }

        public BindingBuilder<TContract> To<TConcrete>() where TConcrete : TContract => To(typeof(TConcrete));

        public BindingBuilder<TContract> To(Type concrete)
        {
            foreach (var c in binding.Contracts)
                if (!c.IsAssignableFrom(concrete)) throw new ZenjectException($"Invalid binding: '{DiContainer.TypeName(concrete)}' does not derive from '{DiContainer.TypeName(c)}'.");
            binding.Concrete = concrete;
            return this;
        }

        public BindingBuilder<TContract> WithId(object id) { binding.Id = id; return this; }

        public BindingBuilder<TContract> FromNew() { binding.Source = Source.New; return this; }

        public BindingBuilder<TContract> FromInstance(TContract instance)
        {
            binding.Source = Source.Instance;
            binding.Instance = instance;
            return this;
        }

        // Finds an existing component in the context's hierarchy (its scene; the ProjectContext's own tree).
        public BindingBuilder<TContract> FromComponentInHierarchy(bool includeInactive = true)
        {
            binding.Source = Source.ComponentInHierarchy;
            binding.IncludeInactive = includeInactive;
            return this;
        }

        public BindingBuilder<TContract> FromComponentsInHierarchy(bool includeInactive = true)
        {
            binding.Source = Source.ComponentsInHierarchy;
            binding.IncludeInactive = includeInactive;
            return this;
        }

        public BindingBuilder<TContract> FromNewComponentOnNewGameObject() { binding.Source = Source.NewComponentOnNewGameObject; return this; }

        public BindingBuilder<TContract> FromComponentInNewPrefab(Object prefab)
        {
            if (prefab == null) throw new ZenjectException($"FromComponentInNewPrefab for '{binding.Describe()}' was given a null prefab.");
            binding.Source = Source.ComponentInNewPrefab;
            binding.Prefab = prefab;
            return this;
        }

        public BindingBuilder<TContract> AsSingle() { binding.Scope = Scope.Single; return this; }
        public BindingBuilder<TContract> AsTransient() { binding.Scope = Scope.Transient; return this; }

        public BindingBuilder<TContract> WithArguments<T1>(T1 a1) => Args((typeof(T1), a1));
        public BindingBuilder<TContract> WithArguments<T1, T2>(T1 a1, T2 a2) => Args((typeof(T1), a1), (typeof(T2), a2));

        public BindingBuilder<TContract> WithArguments(params object[] args)
        {
            binding.Args.AddRange(TypedArg.FromObjects(args));
            return this;
        }

        private BindingBuilder<TContract> Args(params (Type type, object value)[] args)
        {
            foreach (var a in args) binding.Args.Add(new TypedArg(a.type, a.value));
            return this;
        }

        // The binding is only used when the object being injected is (or derives from) one of these types.
        public BindingBuilder<TContract> WhenInjectedInto<T>() => WhenInjectedInto(typeof(T));

        public BindingBuilder<TContract> WhenInjectedInto(params Type[] targets)
        {
            binding.WhenInjectedInto ??= new List<Type>();
            binding.WhenInjectedInto.AddRange(targets);
            return this;
        }

        // The statement is dropped if its contract (with its id) is already bound here or in a parent.
        public BindingBuilder<TContract> IfNotBound() { binding.IfNotBound = true; return this; }

        // The instances are made when the context starts rather than when first asked for.
        public BindingBuilder<TContract> NonLazy() { binding.IsNonLazy = true; return this; }
    }

    // What BindFactory returns: the scope is the factory's (a created value is new at each Create).
    public class FactoryBindingBuilder<TValue>
    {
        internal readonly Binding binding;
        internal FactoryBindingBuilder(Binding binding) { this.binding = binding; }

        public FactoryBindingBuilder<TValue> AsSingle() { binding.Scope = Scope.Single; return this; }
        public FactoryBindingBuilder<TValue> AsTransient() { binding.Scope = Scope.Transient; return this; }
        public FactoryBindingBuilder<TValue> NonLazy() { binding.IsNonLazy = true; return this; }
    }
}
