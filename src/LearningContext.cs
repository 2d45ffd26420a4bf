/// <summary>
/// Where the learner plays; UNKNOWN when not set.
/// </summary>
public enum LearningContext
{
    HOME,
    NON_FORMAL,
    FORMAL,
    OTHER,
    UNKNOWN
}
