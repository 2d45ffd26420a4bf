/*
 * Three shape types: square, triangle and circle.
 */
namespace MelvoRio.CantWaitToLearn.Onboarding
{
    public enum ShapeType
    {
        Square,
        Triangle,
        Circle,
    }
}
