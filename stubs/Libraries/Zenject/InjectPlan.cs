// Stand-in for Zenject's reflection over injectable types: the constructor to call and the [Inject] fields,
// properties and methods (private ones in base classes too), cached per type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    internal sealed class InjectSpec
    {
        public Type Type;
        public object Id;
        public bool Optional;
        public InjectSources Source;
        public string Name;
        public bool HasDefault;
        public object DefaultValue;

        public static InjectSpec ForParameter(ParameterInfo p)
        {
            var attr = p.GetCustomAttributes(typeof(InjectAttributeBase), false).Cast<InjectAttributeBase>().FirstOrDefault();
            return new InjectSpec
            {
                Type = p.ParameterType, Id = attr?.Id, Source = attr?.Source ?? InjectSources.Any, Name = $"parameter '{p.Name}'",
                Optional = (attr?.Optional ?? false) || p.HasDefaultValue,
                HasDefault = p.HasDefaultValue, DefaultValue = p.HasDefaultValue ? p.DefaultValue : null,
            };
        }

        public static InjectSpec ForMember(MemberInfo m, Type type, InjectAttributeBase attr, string kind) => new InjectSpec
        {
            Type = type, Id = attr.Id, Optional = attr.Optional, Source = attr.Source, Name = $"{kind} '{m.Name}'",
        };

        public object Fallback() => HasDefault && DefaultValue != null && DefaultValue != DBNull.Value ? DefaultValue
            : Type.IsValueType ? Activator.CreateInstance(Type) : null;
    }

    internal sealed class InjectPlan
    {
        public ConstructorInfo Constructor;
        public InjectSpec[] ConstructorParams = Array.Empty<InjectSpec>();
        public readonly List<(InjectSpec spec, Action<object, object> set)> Members = new List<(InjectSpec, Action<object, object>)>();
        public readonly List<(MethodInfo method, InjectSpec[] parameters)> Methods = new List<(MethodInfo, InjectSpec[])>();

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, InjectPlan> cache = new Dictionary<Type, InjectPlan>();

        public static InjectPlan For(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out var plan)) cache[type] = plan = Build(type);
                return plan;
            }
        }

        private static InjectPlan Build(Type type)
        {
            var plan = new InjectPlan { Constructor = PickConstructor(type) };
            if (plan.Constructor != null) plan.ConstructorParams = plan.Constructor.GetParameters().Select(InjectSpec.ForParameter).ToArray();

            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    var attr = Attr(f);
                    if (attr == null || f.IsStatic) continue;
                    var field = f;
                    plan.Members.Add((InjectSpec.ForMember(f, f.FieldType, attr, "field"), (o, v) => field.SetValue(o, v)));
                }
                foreach (var p in t.GetProperties(Declared))
                {
                    var attr = Attr(p);
                    if (attr == null) continue;
                    var setter = p.GetSetMethod(true);
                    Action<object, object> set;
                    if (setter != null) set = (o, v) => setter.Invoke(o, new[] { v });
                    else
                    {
                        var backing = t.GetField($"<{p.Name}>k__BackingField", Declared)
                            ?? throw new ZenjectException($"[Inject] property '{p.Name}' of '{DiContainer.TypeName(type)}' has no setter.");
                        set = (o, v) => backing.SetValue(o, v);
                    }
                    plan.Members.Add((InjectSpec.ForMember(p, p.PropertyType, attr, "property"), set));
                }
            }
            foreach (var t in chain)
                foreach (var m in t.GetMethods(Declared))
                {
                    if (m.IsStatic || Attr(m) == null) continue;
                    // An override of an [Inject] method runs through the base method's (virtual) call.
                    var baseDef = m.GetBaseDefinition();
                    if (baseDef.DeclaringType != m.DeclaringType && Attr(baseDef) != null) continue;
                    plan.Methods.Add((m, m.GetParameters().Select(InjectSpec.ForParameter).ToArray()));
                }
            return plan;
        }

        private static InjectAttributeBase Attr(MemberInfo m) =>
            m.GetCustomAttributes(typeof(InjectAttributeBase), false).Cast<InjectAttributeBase>().FirstOrDefault();

        // The [Inject] constructor; else the only one; else the only public one; else the one with fewest parameters.
        private static ConstructorInfo PickConstructor(Type type)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (ctors.Length == 0) return null;
            if (ctors.Length == 1) return ctors[0];
            var marked = ctors.Where(c => c.IsDefined(typeof(InjectAttribute), false)).ToList();
            if (marked.Count > 1) throw new ZenjectException($"Type '{DiContainer.TypeName(type)}' has more than one [Inject] constructor.");
            if (marked.Count == 1) return marked[0];
            var publics = ctors.Where(c => c.IsPublic).ToList();
            if (publics.Count == 1) return publics[0];
            return ctors.OrderBy(c => c.GetParameters().Length).First();
        }
    }
}
