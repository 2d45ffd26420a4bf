// Stand-in for DOTween's Tween, Tweener and TweenerCore: a tween moves a value over virtual time, with
// ease, delay, loops, relative values and callbacks.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;
        public float easeOvershootOrAmplitude = 1.70158f;
        public float easePeriod;
        public bool isRelative;

        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal float duration;
        internal GameObject link;
        internal TweenCallback onUpdate, onComplete;

        internal Sequence parent;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal float elapsed;
        private int lastLoop;
        internal readonly int createdFrame = Time.frameCount;
        private TaskCompletionSource finished;

        internal Tween() { }

        // Delay plus every loop (infinite loops count once inside a sequence).
        internal float Span => delay + duration * Math.Max(1, loops);
        internal bool IsFinite => loops >= 0;

        protected abstract void Startup();
        // k: the eased position, 0 at the start value and 1 at the end (above 1 on incremental loops).
        protected abstract void Apply(float k);

        internal virtual bool TargetAlive =>
            !(target is UnityEngine.Object o && !o) && (ReferenceEquals(link, null) || link);

        // Moves to time t (counted from the start, delay included), applying the value and running callbacks.
        internal void Goto(float t)
        {
            if (t < delay)
            {
                if (started) ApplyAt(0f, 0);
                completed = false;
                lastLoop = 0;
                return;
            }
            bool wasStarted = started;
            if (!started)
            {
                started = true;
                Startup();
            }
            float local = t - delay;
            bool ended;
            int loop;
            float fraction;
            if (duration <= 0f)
            {
                ended = true;
                loop = Math.Max(0, loops - 1);
                fraction = 1f;
            }
            else if (IsFinite && local >= duration * loops - 1e-4f)
            {
                ended = true;
                loop = Math.Max(0, loops - 1);
                fraction = 1f;
            }
            else
            {
                ended = false;
                loop = (int)Math.Floor(local / duration);
                fraction = Math.Min(1f, (local - loop * duration) / duration);
            }
            // A loop passed within one step ends first, so its last values and callbacks are not skipped.
            if (wasStarted && loop > lastLoop && duration > 0f) ApplyAt(1f, lastLoop);
            lastLoop = loop;
            ApplyAt(fraction, loop);
            Fire(onUpdate);
            if (ended && !completed)
            {
                completed = true;
                Fire(onComplete);
                if (parent != null) SignalFinished();
            }
            else if (!ended) completed = false;
        }

        private void ApplyAt(float fraction, int loop)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1f - fraction;
            float k = EaseFunctions.Evaluate(ease, fraction, easeOvershootOrAmplitude, easePeriod);
            if (loopType == LoopType.Incremental) k += loop;
            Apply(k);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Advances a top-level tween by one frame.
        internal void Step(float dt)
        {
            elapsed += dt * timeScale;
            Goto(elapsed);
            if (completed) Kill(false);
        }

        // Stops the tween where it is (at its end when complete); awaits on it end.
        public void Kill(bool complete = false)
        {
            if (!active || parent != null) return;
            if (complete && !completed) Goto(IsFinite ? Span : delay + duration);
            active = false;
            playing = false;
            TweenManager.Remove(this);
            OnKilled();
            SignalFinished();
        }

        internal virtual void OnKilled() { }

        internal void SignalFinished() => finished?.TrySetResult();

        // Completes when the tween ends or is killed.
        internal Task WhenFinished()
        {
            if (!active || (completed && parent == null)) return Task.CompletedTask;
            finished ??= new TaskCompletionSource();
            return finished.Task;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    // A tween from the target's value when it starts (after its delay) to an end value.
    public sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        internal T startValue, endValue;
        private bool hasFrom;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            TweenManager.Add(this);
        }

        protected override void Startup()
        {
            if (hasFrom) return;
            startValue = getter();
            if (isRelative) endValue = add(startValue, endValue);
        }

        protected override void Apply(float k) => setter(lerp(startValue, endValue, k));

        // Starts from the given value (added to the current one when relative) instead of the current value.
        public TweenerCore<T> From(T fromValue, bool setImmediately = true, bool isRelative = false)
        {
            if (started) return this;
            var current = getter();
            startValue = isRelative ? add(current, fromValue) : fromValue;
            if (this.isRelative) { endValue = add(current, endValue); this.isRelative = false; }
            hasFrom = true;
            if (setImmediately) setter(startValue);
            return this;
        }
    }

    // Rotations: Fast takes the shortest way per axis, FastBeyond360 goes through the angles as given,
    // the AxisAdd modes add the given rotation.
    public sealed class RotationTweener : Tweener
    {
        private readonly Func<Quaternion> getter;
        private readonly Action<Quaternion> setter;
        private readonly RotateMode mode;
        private Vector3 endValue, startEuler;
        private Quaternion startRotation;

        internal RotationTweener(object target, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.mode = mode;
            TweenManager.Add(this);
        }

        protected override void Startup()
        {
            startRotation = getter();
            startEuler = startRotation.eulerAngles;
            if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360)
            {
                var end = isRelative ? startEuler + endValue : endValue;
                endValue = mode == RotateMode.Fast
                    ? startEuler + new Vector3(Shortest(startEuler.x, end.x), Shortest(startEuler.y, end.y), Shortest(startEuler.z, end.z))
                    : end;
            }
        }

        private static float Shortest(float from, float to)
        {
            var d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        protected override void Apply(float k)
        {
            switch (mode)
            {
                case RotateMode.WorldAxisAdd: setter(Quaternion.Euler(endValue * k) * startRotation); break;
                case RotateMode.LocalAxisAdd: setter(startRotation * Quaternion.Euler(endValue * k)); break;
                default: setter(Quaternion.Euler(Vector3.LerpUnclamped(startEuler, endValue, k))); break;
            }
        }
    }

    // A punch: oscillates from the start value toward start + punch and back, dying out at the end.
    public sealed class PunchTweener : Tweener
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Vector3 punch;
        private readonly int vibrato;
        private readonly float elasticity;
        private Vector3 startValue;

        internal PunchTweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.punch = punch;
            this.duration = duration;
            this.vibrato = Math.Max(1, vibrato);
            this.elasticity = Mathf.Clamp01(elasticity);
            TweenManager.Add(this);
        }

        protected override void Startup() => startValue = getter();

        protected override void Apply(float k)
        {
            k = Mathf.Clamp01(k);
            float wave = (float)Math.Sin(k * Math.PI * vibrato);
            if (wave < 0f) wave *= elasticity;
            setter(startValue + punch * (wave * (1f - k)));
        }
    }

    // A blendable tween: adds, each frame, the change since the last frame, so several combine on one value.
    public sealed class BlendableTweener : Tweener
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Vector3 by;
        private Vector3 applied;

        internal BlendableTweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 by, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.by = by;
            this.duration = duration;
            TweenManager.Add(this);
        }

        protected override void Startup() => applied = Vector3.zero;

        protected override void Apply(float k)
        {
            var now = by * k;
            setter(getter() + (now - applied));
            applied = now;
        }
    }
}
