namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>The major upgrade images, by id.</summary>
    public class MajorUpgradesImageProvider : ImageCollectionProvider
    {
        protected override string Path => "imagecollection/majorupgradescollection.json";
    }
}
