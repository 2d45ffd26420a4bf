using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Programme.Model;

namespace MelvoRio.CantWaitToLearn.Classroom
{
    /// <summary>
    /// Asynchronous access to course and class data; ids are passed as strings.
    /// </summary>
    public interface IClassDataRepository
    {
        // gets the data for all available courses for the signed in user, either as a teacher or a student
        UniTask<List<CourseData>> GetAllCourseData();
        // gets the data for all available teacher courses for the current teacher
        UniTask<List<CourseData>> GetTeacherCourseData();
        // gets the data for all available classes for the current teacher
        UniTask<List<ALVERIXClass>> GetAllClasses();
        // gets the data for a specific course
        UniTask<CourseData> GetCourseData(string id);
        // gets the data for a specific class
        UniTask<ALVERIXClass> GetClass(string id);
        // gets the data for all students for a specific class
        UniTask<List<StudentData>> GetStudentsDataByClass(string id);
        // initializes a cwtlclass from a course and teacher preferences
        UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade);

        /// <summary>
        /// Same as the overload above, but it also takes the teacher's student placements.
        /// </summary>
        UniTask<ALVERIXClass> InitializeALVERIXClassFromCourse(CourseData course, ProgrammeStartingGrade startingGrade, ProgrammeStudentPlacement studentPlacements);
        /// <summary>
        /// Takes the programme id alongside the course and the placements to write, and returns the
        /// resulting class.
        /// </summary>
        UniTask<ALVERIXClass> CreateOrUpdateStudentPlacement(CourseData course, string programmeId,
            IEnumerable<PlacementData> studentPlacementsToCreateOrUpdate);
        /// <summary>
        /// Returns no data; callers read the classes again once it completes.
        /// </summary>
        UniTask RefreshAllClasses();
    }
}
