namespace Syvovo.RuntimeAtlas
{
    /// <summary>
    /// Describes one page of a runtime atlas, as produced by an IAtlasLayoutStrategy.
    /// </summary>
    public class AtlasManifest
    {
    }
}
