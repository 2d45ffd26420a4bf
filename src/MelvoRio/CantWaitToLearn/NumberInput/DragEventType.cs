/*
 * Number input drag phases; the members match DragAndDrop.DragEventType.
 */
namespace MelvoRio.CantWaitToLearn.NumberInput
{
    public enum DragEventType
    {
        OnBegin,
        OnDrag,
        OnEnd
    }
}
