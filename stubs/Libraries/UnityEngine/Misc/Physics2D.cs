// Stand-in for the Unity engine's 2D physics: Rigidbody2D and the 2D colliders keep the values set (no
// simulation runs); Physics2D keeps ignored pairs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public partial class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public float mass { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        // Forces change the velocity (an impulse at once; a force as if applied for one fixed step).
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0f) return;
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }
    }

    public abstract partial class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public partial class EdgeCollider2D : Collider2D
    {
        private Vector2[] pts = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public Vector2[] points { get => (Vector2[])pts.Clone(); set => pts = value == null || value.Length < 2 ? pts : (Vector2[])value.Clone(); }
    }

    // Ignored collider pairs are kept.
    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();

        static Physics2D() { EngineLoop.ResetHooks += () => { ignoredPairs.Clear(); }; }

        private static (int, int) Pair(int a, int b) => a < b ? (a, b) : (b, a);

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
        {
            if (a == null || b == null) return;
            var p = Pair(a.GetInstanceID(), b.GetInstanceID());
            if (ignore) ignoredPairs.Add(p); else ignoredPairs.Remove(p);
        }
    }
}
