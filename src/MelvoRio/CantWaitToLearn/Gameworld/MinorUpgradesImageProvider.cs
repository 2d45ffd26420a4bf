namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>The minor upgrade images, by name.</summary>
    public class MinorUpgradesImageProvider : ImageCollectionProvider
    {
        protected override string Path => "imagecollection/minorupgradescollection.json";
    }
}
