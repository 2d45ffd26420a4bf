/*
 * Movement types: unrestricted, elastic or clamped.
 */
namespace UnityEngine.UI.Extensions
{
    public enum MovementType { Unrestricted, Elastic, Clamped }
}
