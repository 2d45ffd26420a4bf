/*
 * Two loader ids with the fixed values 1 and 2; the default value 0 matches neither.
 */
namespace MelvoRio.CantWaitToLearn.App
{
    public enum LoaderInstances
    {
        GlobalLoader = 1,
        ExerciseLoader = 2,
    }
}
