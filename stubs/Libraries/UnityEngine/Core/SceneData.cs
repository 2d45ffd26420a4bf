// Stand-in for what a loaded Unity scene or prefab gives a component: each null serialized field of an
// engine-object type gets a blank object (a child GameObject named after the field carrying a component of
// the field's type, a GameObject, a ScriptableObject instance, a blank asset); serialized lists and arrays
// are empty, serialized strings empty, [Serializable] class fields a new instance. Fields named like prefabs
// get a template outside every scene. Also Instantiate's copy of a GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneData
    {
        // Concrete types used for blank objects of abstract engine types (the stand-ins add theirs).
        public static readonly Dictionary<string, string> ConcreteFor = new Dictionary<string, string>
        {
            ["TMPro.TMP_Text"] = "TMPro.TextMeshProUGUI",
            ["UnityEngine.UI.Graphic"] = "UnityEngine.UI.Image",
            ["UnityEngine.UI.MaskableGraphic"] = "UnityEngine.UI.Image",
            ["UnityEngine.UI.Selectable"] = "UnityEngine.UI.Button",
            ["UnityEngine.Collider2D"] = "UnityEngine.BoxCollider2D",
            ["UnityEngine.Collider"] = "UnityEngine.BoxCollider",
            ["UnityEngine.Renderer"] = "UnityEngine.SpriteRenderer",
            ["UnityEngine.Texture"] = "UnityEngine.Texture2D",
        };

        private const int MaxDepth = 5;
        [ThreadStatic] private static Stack<Type> filling;

        public static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (!IsSerializableType(f.FieldType)) return false;
            if (f.Name.Contains("k__BackingField")) return f.IsDefined(typeof(SerializeField));
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        // The types Unity serializes: primitives, enums, strings, engine objects, engine structs,
        // [Serializable] classes and structs, and arrays and lists of those.
        public static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Through this recursion, jagged arrays and lists of lists pass as serializable,
            // although Unity does not serialize nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract) return false;
            if (t.IsValueType && t.Assembly == typeof(SceneData).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        public static void FillSerializedFields(object target, GameObject owner)
        {
            filling ??= new Stack<Type>();
            if (filling.Count >= MaxDepth || filling.Contains(target.GetType())) return;
            filling.Push(target.GetType());
            try
            {
                foreach (var f in SerializedFields(target.GetType()))
                {
                    object value;
                    try { value = f.GetValue(target); } catch { continue; }
                    if (value is Object o && !ReferenceEquals(o, null)) continue;
                    if (value != null && !(value is Object)) continue;
                    // Here an unassigned engine-object field gets a new blank object, whereas in
                    // Unity a field left empty in a scene or prefab stays null, so code that
                    // checks for that null takes the other branch under this stub.
                    var blank = Blank(f.FieldType, f.Name, owner);
                    if (blank != null) f.SetValue(target, blank);
                }
            }
            finally { filling.Pop(); }
        }

        private static bool LooksLikePrefab(string fieldName) => fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;

        private static object Blank(Type type, string fieldName, GameObject owner)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (!typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(type)
                    && type.Assembly != typeof(object).Assembly && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    // A [Serializable] class that is already being filled further up the stack
                    // leaves this field null, whereas Unity fills nested instances down to its
                    // serialization depth limit and warns.
                    if (filling.Contains(type)) return null;
                    var inst = Activator.CreateInstance(type, true);
                    FillSerializedFields(inst, owner);
                    return inst;
                }
                return null;
            }
            type = Concrete(type);
            if (type == null || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
            if (filling.Contains(type)) return null;

            bool template = owner == null || LooksLikePrefab(fieldName);
            if (type == typeof(GameObject)) return NewChild(fieldName, owner, template);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = NewChild(fieldName, owner, template);
                return typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return null;
            var asset = (Object)ctor.Invoke(null);
            asset.name = fieldName;
            return asset;
        }

        private static GameObject NewChild(string name, GameObject owner, bool template)
        {
            if (template) return GameObject.CreatePrefabTemplate(name);
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        private static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            if (type.FullName != null && ConcreteFor.TryGetValue(type.FullName, out var name))
                return typeof(SceneData).Assembly.GetType(name);
            return null;
        }
    }

    internal static class ObjectCloner
    {
        public static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var previousScene = SceneManagement.SceneManager.SceneForNewObjects;
            Lifecycle.BeginDefer();
            GameObject root;
            try
            {
                root = CopyTree(original, parent, map, true);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                foreach (var pair in map)
                    if (pair.Value is Component c && !(c is Transform)) Lifecycle.OnComponentCopied(c);
            }
            finally { Lifecycle.EndDefer(); }
            return root;
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, bool isRoot)
        {
            var go = new GameObject(isRoot ? src.name + "(Clone)" : src.name);
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            var t = go.transform;
            var st = src.transform;
            if (parent != null) t.SetParent(parent, false);
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform srt && t is RectTransform rt)
            {
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
            }
            foreach (var c in src.ComponentList)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachCopiedComponent(copy);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (var child in st.Children.ToList())
                CopyTree(child.gameObject, t, map, false);
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SceneData.SerializedFields(src.GetType()))
            {
                var v = f.GetValue(src);
                f.SetValue(dst, Remap(v, map));
            }
            CopyStandInState(src, dst, map);
        }

        // The stand-ins' own components keep their state in private fields (texts, colours, listeners...).
        private static void CopyStandInState(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src.GetType().Assembly != typeof(ObjectCloner).Assembly) return;
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly != typeof(ObjectCloner).Assembly) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || SceneData.IsSerialized(f)) continue;
                    var v = Remap(f.GetValue(src), map);
                    if (v is ICloneableStandIn c) v = c.CloneForCopy();
                    f.SetValue(dst, v);
                }
            }
        }

        [ThreadStatic] private static int cloneDepth;
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return !ReferenceEquals(o, null) && map.TryGetValue(o, out var m) ? m : v;
            if (v is ICloneableStandIn c) return c.CloneForCopy();
            if (v != null && !(v is string) && v.GetType().IsClass && !(v is IList) && v.GetType().IsDefined(typeof(SerializableAttribute), false)
                && v.GetType().Assembly != typeof(object).Assembly)
            {
                // A [Serializable] plain object is copied, not shared, as Unity does (to a depth of 10).
                if (cloneDepth >= 10) return null;
                cloneDepth++;
                try
                {
                    var copy = memberwiseClone.Invoke(v, null);
                    foreach (var f in SceneData.SerializedFields(v.GetType())) f.SetValue(copy, Remap(f.GetValue(v), map));
                    return copy;
                }
                finally { cloneDepth--; }
            }
            if (v is Array arr)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return v;
        }
    }

    // A stand-in's private state that Instantiate must copy deeply (a UnityEvent's listener list, say).
    public interface ICloneableStandIn
    {
        object CloneForCopy();
    }

    public partial class Behaviour
    {
        internal void SetEnabledSilently(bool value) => typeof(Behaviour)
            .GetField("isEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, value);
    }
}
