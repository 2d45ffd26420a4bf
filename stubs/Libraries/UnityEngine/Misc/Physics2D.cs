// Stand-in for the Unity engine's 2D physics: Rigidbody2D and the 2D colliders keep the values set (no
// simulation runs); Physics2D keeps ignored pairs and answers point/ray queries from the colliders' shapes.
using System;
using System.Collections.Generic;
using System.Linq;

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
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        // The shape in the collider's local space (before offset and transform).
        internal abstract bool ContainsLocal(Vector2 p);
        internal abstract IEnumerable<Vector2> LocalOutline();

        internal Vector2 ToLocal(Vector2 world) => (Vector2)transform.InverseTransformPoint(world) - offset;

        public Bounds bounds
        {
            get
            {
                var pts = LocalOutline().Select(p => (Vector3)transform.TransformPoint(p + offset)).ToList();
                if (pts.Count == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(pts[0], Vector3.zero);
                foreach (var p in pts) b.Encapsulate(p);
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && ContainsLocal(ToLocal(point));
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }
        internal override bool ContainsLocal(Vector2 p) => Math.Abs(p.x) <= size.x / 2 + edgeRadius && Math.Abs(p.y) <= size.y / 2 + edgeRadius;
        internal override IEnumerable<Vector2> LocalOutline() { var h = size / 2; return new[] { -h, h, new Vector2(-h.x, h.y), new Vector2(h.x, -h.y) }; }
    }

    public partial class EdgeCollider2D : Collider2D
    {
        private Vector2[] pts = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public Vector2[] points { get => (Vector2[])pts.Clone(); set => pts = value == null || value.Length < 2 ? pts : (Vector2[])value.Clone(); }
        public float edgeRadius { get; set; }

        internal override bool ContainsLocal(Vector2 p)
        {
            float r = Math.Max(edgeRadius, 1e-4f);
            for (int i = 0; i < pts.Length - 1; i++)
            {
                var a = pts[i]; var ab = pts[i + 1] - a;
                float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                if ((a + ab * t - p).magnitude <= r) return true;
            }
            return false;
        }

        internal override IEnumerable<Vector2> LocalOutline() => pts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // Queries over the live colliders of the loaded scenes; ignored pairs and layers are kept.
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        private static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();
        private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        static Physics2D() { EngineLoop.ResetHooks += () => { ignoredPairs.Clear(); ignoredLayers.Clear(); }; }

        private static (int, int) Pair(int a, int b) => a < b ? (a, b) : (b, a);

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
        {
            if (a == null || b == null) return;
            var p = Pair(a.GetInstanceID(), b.GetInstanceID());
            if (ignore) ignoredPairs.Add(p); else ignoredPairs.Remove(p);
        }

        private static IEnumerable<Collider2D> Candidates(int layerMask) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));

        // Marches along the ray in small steps; a hit is the first point inside a collider.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
            {
                var b = c.bounds;
                float far = Math.Min(distance, ((Vector2)b.center - origin).magnitude + b.extents.magnitude + 1f);
                float step = Math.Max(1e-3f, Math.Min(b.size.x > 0 ? b.size.x : 1f, b.size.y > 0 ? b.size.y : 1f) / 50f);
                for (float d = 0; d <= far; d += step)
                {
                    var p = origin + dir * d;
                    if (!c.OverlapPoint(p)) continue;
                    if (d == 0 && !queriesStartInColliders) break;
                    hits.Add(new RaycastHit2D { collider = c, point = p, distance = d, normal = -dir, fraction = float.IsInfinity(distance) ? 0f : d / distance, centroid = p });
                    break;
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
