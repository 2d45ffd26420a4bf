/*
 * Status of one content chunk: whether it is available locally, and whether to download it, remove
 * it or do nothing.
 */
namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    public interface IChunkStatus
    {
        public enum ChunkAction
        {
            None,
            Download,
            Remove
        }
        ContentChunk Chunk { get; }
        bool IsLocallyAvailable { get; }

        ChunkAction ActionToPerform { get; }
    }
}
