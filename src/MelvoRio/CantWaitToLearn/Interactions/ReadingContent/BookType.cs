/*
 * Six book types, each named after a colour.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    public enum BookType
    {
        Aqua, Blue, Orange, Pink, Purple, Yellow,
    }
}
