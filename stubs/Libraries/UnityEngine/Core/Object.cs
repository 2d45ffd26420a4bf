// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject). Plain objects: no native side, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }

    public partial class Object
    {
        private static int nextId = 1;
        private readonly int instanceId = nextId++;
        internal bool destroyed;
        private string objectName;

        public virtual string name { get => objectName ?? ""; set => objectName = value; }

        public int GetInstanceID() => instanceId;
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && destroyed);
        public override string ToString() => $"{name} ({GetType().Name})";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (t > 0f) { EngineLoop.Schedule(t, () => Destroy(obj, 0f)); return; }
            EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored and the object is destroyed at once, whereas Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child object moves its whole hierarchy root to the DontDestroyOnLoad scene,
            // whereas Unity only accepts root GameObjects or their components and otherwise leaves
            // the object in place with a warning.
            go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyOnLoadScene);
        }

        // Instantiate copies a GameObject with its components and children (or a ScriptableObject).
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Instantiate((Object)original, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = (T)Instantiate((Object)original, parent, true);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return so.CloneAsset();
            if (original is GameObject go) return ObjectCloner.CloneGameObject(go, parent);
            if (original is Component c)
            {
                var clone = ObjectCloner.CloneGameObject(c.gameObject, parent);
                int index = Array.IndexOf(c.gameObject.GetComponents<Component>(), c);
                return clone.GetComponents<Component>()[index];
            }
            return original.CloneAsset();
        }

        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            typeof(Object).GetField(nameof(instanceId), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, nextId++);
            copy.name = name + "(Clone)";
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => FindObjectsOfType(type, includeInactive).FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        /// <summary>
        /// sortMode is ignored, so results come in scene traversal order even when InstanceID
        /// sorting is asked for, unlike Unity.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(false);
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var go in SceneManager.AllLiveRootObjects())
            foreach (var c in go.GetComponentsInChildren(typeof(Component), includeInactive))
            {
                if (!includeInactive && !c.gameObject.activeInHierarchy) continue;
                if (type.IsInstanceOfType(c)) result.Add(c);
                else if (type == typeof(GameObject) && c is Transform t) result.Add(t.gameObject);
            }
            foreach (var asset in ScriptableObject.LiveInstances)
                if (type.IsInstanceOfType(asset) && !result.Contains(asset)) result.Add(asset);
            return result.ToArray();
        }
    }

    public partial class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public bool CompareTag(string t) => owner.CompareTag(t);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => owner.GetComponents(results);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => owner.GetComponentInParent<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole GameObject here, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (this is Transform) { owner?.DestroyNow(); return; }
            Lifecycle.OnComponentDestroyed(this);
            base.DestroyNow();
            owner?.RemoveComponent(this);
        }
    }

    public partial class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) Lifecycle.OnEnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy && !destroyed;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!isActiveAndEnabled && !Lifecycle.IsAwakening(this))
                throw new InvalidOperationException($"Coroutine couldn't be started because the game object '{name}' is inactive!");
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((System.Collections.IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }

    public partial class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> LiveInstances = new List<ScriptableObject>();

        protected ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            SceneData.FillSerializedFields(so, null);
            LiveInstances.Add(so);
            Lifecycle.InvokeMessage(so, "Awake");
            Lifecycle.InvokeMessage(so, "OnEnable");
            return so;
        }

        internal override Object CloneAsset()
        {
            var copy = (ScriptableObject)base.CloneAsset();
            LiveInstances.Add(copy);
            return copy;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Lifecycle.InvokeMessage(this, "OnDisable");
            Lifecycle.InvokeMessage(this, "OnDestroy");
            LiveInstances.Remove(this);
            base.DestroyNow();
        }
    }
}
