// Stand-in for Google.Apis.Classroom.v1.Data (the Classroom API's data classes): plain objects with the
// properties the code reads, named on the wire as the Classroom API's JSON names them.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Classroom.v1.Data
{
    /// <summary>
    /// Course and the classes below hold only some of the Classroom API's fields. The library's
    /// classes have more, such as a course's section, and an ETag. Newtonsoft's default settings
    /// skip JSON members that have no property here.
    /// </summary>
    public class Course
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("name")] public virtual string Name { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("courseState")] public virtual string CourseState { get; set; }
    }

    public class Name
    {
        [JsonProperty("fullName")] public virtual string FullName { get; set; }
    }

    public class UserProfile
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("name")] public virtual Name Name { get; set; }
        [JsonProperty("emailAddress")] public virtual string EmailAddress { get; set; }
    }

    public class Student
    {
        [JsonProperty("courseId")] public virtual string CourseId { get; set; }
        [JsonProperty("userId")] public virtual string UserId { get; set; }
        [JsonProperty("profile")] public virtual UserProfile Profile { get; set; }
    }

    public class CourseWork
    {
        [JsonProperty("courseId")] public virtual string CourseId { get; set; }
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("state")] public virtual string State { get; set; }
        [JsonProperty("workType")] public virtual string WorkType { get; set; }
    }

    public class ShortAnswerSubmission
    {
        [JsonProperty("answer")] public virtual string Answer { get; set; }
    }

    public class StudentSubmission
    {
        [JsonProperty("courseId")] public virtual string CourseId { get; set; }
        [JsonProperty("courseWorkId")] public virtual string CourseWorkId { get; set; }
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("userId")] public virtual string UserId { get; set; }
        [JsonProperty("state")] public virtual string State { get; set; }
        [JsonProperty("courseWorkType")] public virtual string CourseWorkType { get; set; }
        [JsonProperty("shortAnswerSubmission")] public virtual ShortAnswerSubmission ShortAnswerSubmission { get; set; }
    }

    public class ListCoursesResponse
    {
        [JsonProperty("courses")] public virtual IList<Course> Courses { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
    }

    public class ListStudentsResponse
    {
        [JsonProperty("students")] public virtual IList<Student> Students { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
    }

    public class ListCourseWorkResponse
    {
        [JsonProperty("courseWork")] public virtual IList<CourseWork> CourseWork { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
    }

    public class ListStudentSubmissionsResponse
    {
        [JsonProperty("studentSubmissions")] public virtual IList<StudentSubmission> StudentSubmissions { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
    }
}
