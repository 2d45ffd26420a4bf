// Stand-in for SRF (the utility framework under SRDebugger): the service locator and the
// GameObject/Transform extensions the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SRF.Service
{
    // One instance of each service type, created on first request (cleared when the program restarts).
    public static class SRServiceManager
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        static SRServiceManager()
        {
            EngineLoop.ResetHooks += () => services.Clear();
        }

        public static T GetService<T>() where T : class => (T)GetService(typeof(T));

        public static object GetService(Type type)
        {
            if (services.TryGetValue(type, out var existing) && !(existing is Object o && o == null)) return existing;
            object created;
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject("_" + type.Name);
                Object.DontDestroyOnLoad(go);
                created = go.AddComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) created = ScriptableObject.CreateInstance(type);
            else created = Activator.CreateInstance(type, true);
            services[type] = created;
            return created;
        }
    }
}

namespace SRF
{
    public static class SRFGameObjectExtensions
    {
        // GetComponent that also accepts interface types.
        public static T GetIComponent<T>(this GameObject gameObject) where T : class => gameObject.GetComponent(typeof(T)) as T;
    }

    public static class SRFTransformExtensions
    {
        // Destroys every child of the transform (the transform itself stays).
        public static void DestroyChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
                Object.Destroy(transform.GetChild(i).gameObject);
        }
    }
}
