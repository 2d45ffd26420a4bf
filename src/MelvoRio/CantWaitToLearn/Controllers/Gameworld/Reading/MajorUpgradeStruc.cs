namespace MelvoRio.CantWaitToLearn.Gameworld.Reading
{
    /// <summary>
    /// The major upgrade that the reading world is about to reveal.
    /// </summary>
    public struct MajorUpgradeStruc
    {
        public string nextId;
    }
}
