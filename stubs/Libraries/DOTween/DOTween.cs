// Stand-in for DOTween's manager (DOTween.Sequence/Kill/KillAll) and its settings and control extensions
// (SetEase, SetLoops, SetId, SetDelay, SetRelative, SetLink, OnComplete, OnUpdate, Play, Pause, AsyncWaitForCompletion).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    // Steps the playing top-level tweens once a frame (after Update) by Time.deltaTime; a tween starts
    // counting on the frame after it was made. Finite playing tweens keep the program busy.
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.PostUpdate += Update;
            EngineLoop.BusySources.Add(() => tweens.Any(t => t.active && t.playing && t.IsFinite));
            // A restarted program drops the old tweens; what awaited them never resumes.
            EngineLoop.ResetHooks += () => { foreach (var t in tweens) t.active = t.playing = false; tweens.Clear(); };
        }

        public static void Add(Tween t) => tweens.Add(t);
        public static void Remove(Tween t) => tweens.Remove(t);
        public static Tween[] All => tweens.ToArray();

        private static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (!t.TargetAlive) { t.Kill(); continue; } // target destroyed: ends quietly
                if (!t.playing || t.createdFrame == Time.frameCount) continue;
                try { t.Step(Time.deltaTime); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }

        public static bool Matches(object a, object b) =>
            a != null && (ReferenceEquals(a, b) || (!(a is UnityEngine.Object) && a.Equals(b)));
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        // Kills the tweens with this id or this target; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All)
            {
                if (!t.active || !(TweenManager.Matches(t.id, targetOrId) || TweenManager.Matches(t.target, targetOrId))) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            var all = TweenManager.All;
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        internal static int KillByTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in TweenManager.All)
            {
                if (!t.active || !TweenManager.Matches(t.target, target)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.easeOvershootOrAmplitude = overshoot; return t; }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.easeOvershootOrAmplitude = amplitude;
            t.easePeriod = period;
            return t;
        }

        // -1 loops forever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t.started) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = Math.Max(0f, delay); return t; }
        public static T SetRelative<T>(this T t) where T : Tween => t.SetRelative(true);
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { if (!t.started) t.isRelative = isRelative; return t; }

        // Kills the tween once the GameObject is destroyed.
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.link = gameObject; return t; }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        // For vector tweens: starts from the given value on every axis.
        public static TweenerCore<Vector3> From(this TweenerCore<Vector3> t, float fromValue, bool setImmediately = true, bool isRelative = false) =>
            t.From(new Vector3(fromValue, fromValue, fromValue), setImmediately, isRelative);
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t.active && !t.completed) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }

        // Ends when the tween completes or is killed.
        public static Task AsyncWaitForCompletion(this Tween t) => t.WhenFinished();
    }
}
