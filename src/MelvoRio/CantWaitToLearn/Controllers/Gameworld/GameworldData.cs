namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>
    /// The game world's data shared by its HUD and the homework it opens.
    /// </summary>
    public class GameworldData
    {
    }
}
