/*
 * Course states with explicit values 0 to 5; COURSE_STATE_UNSPECIFIED is the zero default.
 */
namespace MelvoRio.CantWaitToLearn.GoogleClassroom
{
    public enum CourseState
    {
        COURSE_STATE_UNSPECIFIED = 0,
        ACTIVE = 1,
        ARCHIVED = 2,
        PROVISIONED = 3,
        DECLINED = 4,
        SUSPENDED = 5
    }
}
