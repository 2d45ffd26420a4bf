/*
 * Event with no payload of its own, signalling a request to close an exercise.
 */
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Exercise.Events
{
    public class ExerciseCloseRequestedEvent : AbstractEvent
    {
    }

}
