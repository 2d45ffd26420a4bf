/*
 * Four swipe directions: left, right, up and down.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.Shared.SwipeRecognizer
{
    public enum SwipeDirection
    {
        Left,
        Right,
        Up,
        Down,
    }
}
