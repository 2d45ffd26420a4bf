using System;

namespace MelvoRio.CantWaitToLearn.Content
{
    /// <summary>A character of the programme's content ("characters/*.json").</summary>
    [Serializable]
    public class CharacterProfile
    {
        public string CharacterId { get; set; }
        public string Name { get; set; }
        public ImageReference ImageReference { get; set; }
    }
}
