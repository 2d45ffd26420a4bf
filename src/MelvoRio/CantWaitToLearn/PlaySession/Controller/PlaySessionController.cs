/*
 * Tracks play sessions from dispatched events, with currentSession as its only state. Initialize
 * subscribes to the start event, the end event and application focus changes, and Dispose removes
 * the same three handlers, so the two calls must pair up. A start event first closes any running
 * session, then creates and announces a new one. Every closed session is announced with
 * PlaySessionEndedEvent.
 */
using System;
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using UnityEngine;
using MelvoRio.CantWaitToLearn.PlaySession.Events;
using MelvoRio.CantWaitToLearn.PlaySession.Model;

namespace MelvoRio.CantWaitToLearn.PlaySession.Controller
{
    /// <summary>
    /// Runs one play session at a time: started and ended by events, suspended while the app is in
    /// the background and resumed when it returns, so background time is not counted.
    /// </summary>
    public class PlaySessionController : IDisposable
    {
        private readonly IEventDispatcher eventDispatcher;
        private PlaySessionModel currentSession;

        public PlaySessionController(IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
        }

        public UniTask Initialize()
        {
            eventDispatcher.AddEventListener<StartPlaySessionEvent>(OnStartPlaySession);
            eventDispatcher.AddEventListener<EndPlaySessionEvent>(OnEndPlaySession);
            Application.focusChanged += OnFocusChanged;
            return UniTask.CompletedTask;
        }

        public void Dispose()
        {
            eventDispatcher.RemoveEventListener<StartPlaySessionEvent>(OnStartPlaySession);
            eventDispatcher.RemoveEventListener<EndPlaySessionEvent>(OnEndPlaySession);
            Application.focusChanged -= OnFocusChanged;
        }

        private void OnStartPlaySession(StartPlaySessionEvent evt)
        {
            // A new session ends the one still running.
            EndSession(evt.At);

            currentSession = new PlaySessionModel { PlayerGuid = evt.UserProfileData.PlayerGuid.Value };
            currentSession.StartSession(evt.At, evt.ProgrammeId);
            eventDispatcher.DispatchEvent(new PlaySessionStartedEvent { PlaySessionModel = currentSession });
        }

        private void OnEndPlaySession(EndPlaySessionEvent evt)
        {
            EndSession(evt.At);
        }

        private void EndSession(DateTime at)
        {
            // An end event with no running session does nothing, and so does the first start
            // event's call here.
            if (currentSession == null) return;

            // Clearing currentSession before ending and dispatching means a listener of the ended
            // event that triggers another end finds nothing running, so the same session is never
            // ended twice.
            var session = currentSession;
            currentSession = null;
            session.EndSession(at);
            eventDispatcher.DispatchEvent(new PlaySessionEndedEvent { PlaySessionModel = session });
        }

        private void OnFocusChanged(bool hasFocus)
        {
            if (currentSession == null) return;

            // Suspending stamps local DateTime.Now, while start and end use the event's At time;
            // resuming passes no time at all.
            if (hasFocus) currentSession.ResumeSession();
            else currentSession.SuspendSession(DateTime.Now);
        }
    }
}
