namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>The character images, by character id.</summary>
    public class CharactersImageProvider : ImageCollectionProvider
    {
        protected override string Path => "imagecollection/characterscollection.json";
    }
}
