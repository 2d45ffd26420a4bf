// Stand-in for the Unity engine's GameObject: active flags, components, children, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool activeSelfFlag = true;
        private string tagName = "Untagged";
        internal Scene ownerScene;

        // Prefab templates (blank serialized fields named like prefabs) live outside every scene.
        internal bool isPrefabTemplate;
        [ThreadStatic] private static bool creatingTemplate;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object here gets a RectTransform, whereas Unity gives a plain Transform unless
            // RectTransform is among the types passed in.
            var t = new RectTransform();
            t.owner = this;
            this.components.Add(t);
            transform = t;
            ownerScene = creatingTemplate ? null : SceneManager.SceneForNewObjects;
            ownerScene?.AddRoot(this);
            foreach (var type in components) if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        internal static GameObject CreatePrefabTemplate(string name)
        {
            creatingTemplate = true;
            try { return new GameObject(name) { isPrefabTemplate = true }; }
            finally { creatingTemplate = false; }
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public Scene scene => ownerScene;
        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isPrefabTemplate) return false;
                for (var t = transform; t != null; t = t.parent)
                {
                    var go = t.gameObject;
                    if (!go.activeSelfFlag || go.isPrefabTemplate || go.destroyed) return false;
                }
                return transform.root.gameObject.ownerScene != null;
            }
        }

        /// <summary>
        /// Any string is kept as the tag here, whereas Unity throws when the tag is not defined in
        /// its tag manager.
        /// </summary>
        public string tag { get => tagName; set => tagName = value; }
        /// <summary>
        /// Any number is kept as the layer here, whereas Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) => tagName == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) Lifecycle.OnHierarchyActiveChanged(this, isActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            SceneData.FillSerializedFields(c, this);
            Lifecycle.OnComponentAdded(c);
            return c;
        }

        // Adds a component whose fields are already set (used by Instantiate); no serialized fill.
        internal void AttachCopiedComponent(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        internal void RemoveComponent(Component c) => components.Remove(c);
        internal IReadOnlyList<Component> ComponentList => components;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string typeName) => components.FirstOrDefault(c => c.GetType().Name == typeName);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        // The object itself is searched whatever its state (as Unity does); children only when active, unless asked.
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            CollectInChildren(this, type, includeInactive, result, true);
            return result.ToArray();
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result, bool self = false)
        {
            if (go.destroyed) return;
            if (!self && !includeInactive && !go.activeSelfFlag) return;
            foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) result.Add(c);
            foreach (var child in go.transform.Children) CollectInChildren(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy || t.gameObject.isPrefabTemplate)
                    result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        // Finds an active GameObject by name, or by path with '/'.
        public static GameObject Find(string name)
        {
            foreach (var root in SceneManager.AllLiveRootObjects())
            {
                if (!root.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    var trimmed = name.TrimStart('/');
                    var first = trimmed.Split('/')[0];
                    if (root.name != first) continue;
                    var rest = trimmed.Substring(first.Length).TrimStart('/');
                    var found = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                    continue;
                }
                var hit = FindActiveByName(root.transform, name);
                if (hit != null) return hit;
            }
            return null;
        }

        private static GameObject FindActiveByName(Transform t, string name)
        {
            if (!t.gameObject.activeInHierarchy) return null;
            if (t.name == name) return t.gameObject;
            foreach (var c in t.Children)
            {
                var hit = FindActiveByName(c, name);
                if (hit != null) return hit;
            }
            return null;
        }

        internal void MoveToScene(Scene target)
        {
            // A child object is detached and moved here, whereas Unity's
            // SceneManager.MoveGameObjectToScene takes only root objects and reports an error for
            // others.
            if (transform.parent != null) transform.SetParent(null);
            ownerScene?.RemoveRoot(this);
            ownerScene = target;
            target?.AddRoot(this);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            if (wasActive) Lifecycle.OnHierarchyActiveChanged(this, false, childrenToo: false);
            foreach (var c in components.ToArray())
                if (!(c is Transform)) { Lifecycle.OnComponentDestroyed(c, wasActive); c.destroyed = true; }
            transform.destroyed = true;
            destroyed = true;
            if (transform.parent != null) transform.parent.RemoveChild(transform);
            else ownerScene?.RemoveRoot(this);
        }
    }
}
