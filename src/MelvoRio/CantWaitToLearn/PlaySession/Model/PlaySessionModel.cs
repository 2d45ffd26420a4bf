using System;
using Newtonsoft.Json;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.PlaySession.Model
{
    /// <summary>
    /// Tracks one play session as UNKNOWN, then PLAYING and SUSPENDED, then ENDED. Requests in the
    /// wrong state are logged and ignored.
    /// </summary>
    public class PlaySessionModel
    {
        /// <summary>
        /// The current state of this play session
        /// </summary>
        [JsonProperty]
        public PlaySessionState State { get; private set; }
        /// <summary>
        /// The date of the start of the play session
        /// </summary>
        [JsonProperty]
        public DateTime Start { get; private set; }
        /// <summary>
        /// The date of the end of the play sesssion
        /// </summary>
        [JsonProperty]
        public DateTime? End { get; private set; }
        /// <summary>
        /// The ID of the programme that was played during this play session
        /// </summary>
        [JsonProperty]
        public string ProgrammeId { get; private set; }
        /// <summary>
        /// The GUID of the user that is playing in this play session
        /// </summary>
        public Guid PlayerGuid { get; set; }
        /// <summary>
        /// The timespan that this play session was suspended for in total
        /// </summary>
        public TimeSpan TimeThatSessionWasSuspended { get; set; } = TimeSpan.Zero;
        
        /// <summary>
        /// The last time that the game was suspended
        /// </summary>
        public DateTime? LastSuspend { get; set; }
        /// <summary>
        /// The last time the player did an interaction ("tap" or "click")
        /// </summary>
        public DateTime LastInteraction { get; set; } = DateTime.Now;

        /// <summary>
        /// The timespan between the session start and now, or the last suspend while suspended. Value is zero if the session has not started
        /// </summary>
        [JsonIgnore] public TimeSpan Duration
        {
            get
            {
                // Frozen at the last suspend, minus earlier suspended time. Example: start 10:00,
                // suspended 5 minutes before, last suspend 10:30 gives 25 minutes.
                if (State == PlaySessionState.SUSPENDED) return LastSuspend.Value - Start - TimeThatSessionWasSuspended;
                // PLAYING counts to now and ENDED to End, both less the time spent suspended.
                if (State == PlaySessionState.ENDED) return End.Value - Start - TimeThatSessionWasSuspended;
                if (State == PlaySessionState.PLAYING) return DateTime.Now - Start - TimeThatSessionWasSuspended;
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// The timespan since the last interaction
        /// </summary>
        [JsonIgnore] public TimeSpan TimeSinceLastInteraction => DateTime.Now - LastInteraction;

        [JsonIgnore] public TimeSpan TimeSinceLastSuspend
        {
            get
            {
                // MaxValue when the session was never suspended, so any threshold check sees it as
                // long ago.
                if (!LastSuspend.HasValue) return TimeSpan.MaxValue;
                return DateTime.Now - LastSuspend.Value;
            }
        }

        public void StartSession(DateTime at, string programmeId)
        {

            // A session starts once only; ended sessions cannot be restarted.
            if (State != PlaySessionState.UNKNOWN)
            {
                Debug.LogWarning(
                    "[PlaySessionModel] Tried starting a play session that was already started or ended! Ignoring request...");
                return;
            }

            ProgrammeId = programmeId;
            Start = at;
            State = PlaySessionState.PLAYING;
        }

        public void SuspendSession(DateTime at)
        {
            if (State != PlaySessionState.PLAYING)
            {
                Debug.LogWarning(
                    "[PlaySessionModel] Tried suspending a play session that was not playing! Ignoring request...");
                return;
            }

            LastSuspend = at;
            State = PlaySessionState.SUSPENDED;
        }
        /// <summary>
        /// Adds the time spent suspended to TimeThatSessionWasSuspended.
        /// </summary>
        public void ResumeSession()
        {
            if (State != PlaySessionState.SUSPENDED)
            {
                Debug.LogWarning(
                    "[PlaySessionModel] Tried resuming a play session that was not suspended! Ignoring request...");
                return;
            }

            TimeThatSessionWasSuspended += DateTime.Now - LastSuspend.Value;
            State = PlaySessionState.PLAYING;
        }

        public void EndSession(DateTime at)
        {
            // Ending is allowed from UNKNOWN, PLAYING or SUSPENDED.
            if (State == PlaySessionState.ENDED)
            {
                Debug.LogWarning("[PlaySessionModel] Tried ending a play session that was already ended! Ignoring request...");
                return;
            }
            if (State == PlaySessionState.SUSPENDED) TimeThatSessionWasSuspended += at - LastSuspend.Value;
            End = at;
            State = PlaySessionState.ENDED;
        }

        /// <summary>
        /// PlayerGuid, LastSuspend, LastInteraction and suspended time have no JsonProperty
        /// attribute, but as public properties Newtonsoft.Json still writes them.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Json.NET sets the private setters through the JsonProperty attributes.
        /// </summary>
        public static PlaySessionModel Deserialize(string jsonObj)
        {
            return JsonConvert.DeserializeObject<PlaySessionModel>(jsonObj);
        }
    }
}
