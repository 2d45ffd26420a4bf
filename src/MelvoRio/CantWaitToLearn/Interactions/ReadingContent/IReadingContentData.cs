/*
 * Reading content items that each carry a string Id.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    public interface IReadingContentData
    {
        string Id { get; }
    }
}
