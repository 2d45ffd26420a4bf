namespace MelvoRio.CantWaitToLearn.Classroom.Models
{
    /// <summary>
    /// The signed-in user's classroom profile (Google's userProfiles/me); Id is the id that
    /// student placements use as PlayerId.
    /// </summary>
    public class ClassroomProfile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
    }
}
