namespace _UkraineMath.Scripts.Registration.Model
{
    /// <summary>
    /// The role an account was registered with.
    /// </summary>
    public enum UserType
    {
        Student,
        Teacher
    }
}
