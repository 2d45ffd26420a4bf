using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Utils
{
    public static class ComponentExtensions
    {
        /// <summary>
        /// The component of type T on the same GameObject, added first if there is none.
        /// </summary>
        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            var existing = component.GetComponent<T>();
            return existing != null ? existing : component.gameObject.AddComponent<T>();
        }
    }
}
