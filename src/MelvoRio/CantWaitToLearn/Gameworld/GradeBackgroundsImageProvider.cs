namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>The grade background images, by id.</summary>
    public class GradeBackgroundsImageProvider : ImageCollectionProvider
    {
        protected override string Path => "imagecollection/gradebackgroundscollection.json";
    }
}
