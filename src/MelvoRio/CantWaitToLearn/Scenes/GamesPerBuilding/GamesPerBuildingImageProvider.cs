/*
 * Points the ImageCollectionProvider base at the games-per-building image collection JSON through
 * its Path override.
 */
using MelvoRio.CantWaitToLearn.Gameworld;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    /// <summary>The exercise button images, by ButtonConfig.ImageId.</summary>
    public class GamesPerBuildingImageProvider : ImageCollectionProvider
    {
        protected override string Path => "imagecollection/gamesperbuildingcollection.json";
    }
}
