namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    /// <summary>
    /// Default is zero and applies wherever no mode is set.
    /// </summary>
    public enum ExerciseMode
    {
        Default,
        Demo, // only lesson 1
        TeacherPreview // all lessons
    }
}
