using UnityEngine;

namespace Syvovo.Demo
{
    /// <summary>
    /// Whether the app runs as a demo, read from the Resources asset "DemoMode"; off without one.
    /// </summary>
    public class DemoMode : ScriptableObject
    {
        public const string ResourcePath = "DemoMode";

        [SerializeField] private bool isDemo;

        public bool IsDemo => isDemo;

        public static DemoMode Load()
        {
            return Resources.Load<DemoMode>(ResourcePath) ?? CreateInstance<DemoMode>();
        }
    }
}
