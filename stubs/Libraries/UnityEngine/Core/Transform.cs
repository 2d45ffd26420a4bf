// Stand-in for the Unity engine's Transform and RectTransform: parent, children, stored positions and sizes.
// Every GameObject of the stand-in carries a RectTransform (a plain Transform with layout values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public partial class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal List<Transform> Children => children;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Enumerates a copy of the child list taken when the loop starts, so reparenting children
        /// inside a foreach still visits each of them; Unity's enumerator reads children by index
        /// as it goes, so there moving children out during the loop skips some.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            for (var t = newParent; t != null; t = t.parentTransform)
                if (t == this) throw new InvalidOperationException("A transform can't be its own ancestor.");
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            var worldPos = position;
            var worldRot = rotation;
            var oldScene = root.gameObject.ownerScene;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else go.ownerScene?.RemoveRoot(go);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else
            {
                go.ownerScene = oldScene;
                go.ownerScene?.AddRoot(go);
            }
            if (newParent != null) go.ownerScene = newParent.gameObject.ownerScene;
            // Only position and rotation are carried over here. Unity also adjusts localScale so
            // the world scale stays the same. This stub keeps localScale as it was, so lossyScale
            // changes with the new parent's scale.
            if (worldPositionStays) { position = worldPos; rotation = worldRot; }
            bool isActive = go.activeInHierarchy;
            if (wasActive != isActive) Lifecycle.OnHierarchyActiveChanged(go, isActive);
        }

        internal void RemoveChild(Transform child)
        {
            children.Remove(child);
            child.parentTransform = null;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 lossyScale
        {
            get
            {
                var s = localScale;
                for (var p = parentTransform; p != null; p = p.parentTransform) s = Vector3.Scale(s, p.localScale);
                return s;
            }
        }

        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localRotation * Vector3.Scale(p, localScale) + localPosition;
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            var unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(unrotated.x, localScale.x), Div(unrotated.y, localScale.y), Div(unrotated.z, localScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        /// <summary>
        /// Passes axis * angle as Euler angles, so Rotate(Vector3.up, 90) matches Unity. An axis
        /// such as (1,1,0) with 90 gives Euler (90,90,0), not Unity's 90-degree turn about that
        /// diagonal axis in local space.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => Rotate(axis * angle);

        public int GetSiblingIndex() => parentTransform != null ? parentTransform.children.IndexOf(this) : gameObject.ownerScene?.RootIndexOf(gameObject) ?? 0;

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) { gameObject.ownerScene?.SetRootIndex(gameObject, index); return; }
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Finds a descendant by name or by a path such as "A/B".
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = part == ".." ? t.parentTransform : t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentTransform) if (t == p) return true; return false; }
    }

    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            // Reads and writes localPosition's x and y directly. In Unity anchoredPosition is the
            // pivot's offset from the anchor reference point, so the two agree only when that
            // point sits on the parent's pivot, as with centred anchors under a centred parent.
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        private Vector2 ParentSize => (parent as RectTransform)?.rect.size ?? Vector2.zero;

        public Rect rect
        {
            get
            {
                var p = ParentSize;
                var size = new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * p.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * p.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var max = offsetMax; sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(sizeDelta, pivot); }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var min = offsetMin; sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(sizeDelta, pivot); }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
