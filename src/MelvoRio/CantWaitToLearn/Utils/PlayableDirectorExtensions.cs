using System;
using System.Linq;
using RSG;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace MelvoRio.CantWaitToLearn.Utils
{
    public static class PlayableDirectorExtensions
    {
        /// <summary>
        /// Resolves the next time the director stops.
        /// </summary>
        public static IPromise OnCompletePromise(this PlayableDirector director)
        {
            var promise = new Promise();
            Action<PlayableDirector> onStopped = null;
            onStopped = _ =>
            {
                director.stopped -= onStopped;
                promise.Resolve();
            };
            director.stopped += onStopped;
            return promise;
        }

        /// <summary>
        /// Binds the object to every track of the director's timeline with the given name.
        /// </summary>
        public static void SetGenericBinding(this PlayableDirector director, string trackName, UnityEngine.Object value)
        {
            if (!(director.playableAsset is TimelineAsset timeline)) return;
            foreach (var track in timeline.GetOutputTracks().Where(t => t.name == trackName))
            {
                director.SetGenericBinding(track, value);
            }
        }
    }
}
