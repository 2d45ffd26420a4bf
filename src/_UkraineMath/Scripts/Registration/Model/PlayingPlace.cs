namespace _UkraineMath.Scripts.Registration.Model
{
    /// <summary>
    /// Where a student plays, in the order of the registration step's toggles.
    /// </summary>
    public enum PlayingPlace
    {
        Home,
        School
    }
}
