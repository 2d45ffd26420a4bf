namespace ALVERIX.Tutorial
{
    /// <summary>
    /// Saved progress of a tutorial. 0, what a missing pref reads, means not yet shown; the
    /// registration's names share the values of the teachers' tool's.
    /// </summary>
    public enum TutorialState
    {
        NotCompletedStart = 0,
        NotStarted = NotCompletedStart,
        Completed = 1,
        Complete = Completed,
        NotCompletedRestart = 2,
        Skipped = NotCompletedRestart,
    }
}
