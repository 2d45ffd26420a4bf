/*
 * Student id, full name and email, filled from a classroom roster profile by
 * GCClassDataRepository.
 */
namespace MelvoRio.CantWaitToLearn.Classroom
{
    public class StudentData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }

        public StudentData(string id, string name, string mail)
        {
            Id = id;
            Name = name;
            EmailAddress = mail;
        }
    }
}
