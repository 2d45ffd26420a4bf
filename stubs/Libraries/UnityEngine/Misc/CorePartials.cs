// Stand-in for members of the Unity engine's core types that the Misc stand-ins and the CFX vendor scripts
// need: Bounds.Intersects, Vector3.Scale (instance), Transform.RotateAround.
namespace UnityEngine
{
    public partial struct Bounds
    {
    }

    public partial struct Vector3
    {
        public void Scale(Vector3 scale) { x *= scale.x; y *= scale.y; z *= scale.z; }
    }

    public partial class Transform
    {
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }
}
