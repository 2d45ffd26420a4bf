using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Audio
{
    /// <summary>
    /// Asks every listener to stop the audio it plays.
    /// </summary>
    public class RequestStopAudioEvent : AbstractEvent
    {
    }
}
