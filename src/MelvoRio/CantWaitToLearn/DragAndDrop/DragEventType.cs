/*
 * Three drag phases: begin, drag and end.
 */
namespace MelvoRio.CantWaitToLearn.DragAndDrop
{
    public enum DragEventType
    {
        OnBegin,
        OnDrag,
        OnEnd
    }
}
