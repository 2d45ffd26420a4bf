namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>The images of interaction items, by item id.</summary>
    public class InteractionItemProvider : ImageCollectionProvider
    {
        protected override string Path => "imagecollection/interactionitemscollection.json";
    }
}
