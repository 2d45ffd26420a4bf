namespace MelvoRio.CantWaitToLearn.GoogleClassroom.Controller
{
    /// <summary>
    /// Classroom user data service bound with the class data provider; the classroom user data
    /// itself goes through ClassroomUserDataRepository and GoogleDataService.
    /// </summary>
    public class GoogleClassroomUserDataService
    {
    }
}
