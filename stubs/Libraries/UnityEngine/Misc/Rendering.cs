// Stand-in for the Unity engine's renderers (Renderer, SpriteRenderer) and
// ParticleSystem: nothing is drawn; values set are kept. A particle system plays for its duration in
// virtual time and its particles live startLifetime seconds more; a blank system is a one-shot effect.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        /// <summary>
        /// This stub gives a zero-size box at the transform's position, while Unity returns the
        /// world-space bounding box of what the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public partial class SpriteRenderer : Renderer
    {
        private Vector2? sizeOverride;
        public Sprite sprite { get; set; }

        public Vector2 size
        {
            get => sizeOverride ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero);
            set => sizeOverride = value;
        }

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                // The box here is centred on the transform's position, takes no account of
                // rotation or the sprite's pivot, and has zero depth, whereas Unity's bounds
                // enclose the sprite as it is actually placed in the world.
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), 0f));
            }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public partial class ParticleSystem : Behaviour
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set { constantMin = constantMax = value; mode = ParticleSystemCurveMode.Constant; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { constantMin = min; constantMax = max; mode = ParticleSystemCurveMode.TwoConstants; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
            internal float Max => Math.Max(constantMin, constantMax);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { color = max; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        // The modules write through to their system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
        }

        private float duration = 5f;
        private bool playOnAwakeValue = true;
        private MinMaxCurve lifetime = 5f, delay = 0f, startSpeedValue = 5f, startSizeValue = 1f, startRotationValue = 0f, gravity = 0f, rate = 10f;
        private MinMaxGradient startColorValue = Color.white;
        private float simSpeed = 1f;

        // Playback: times are in this system's clock (virtual time times simulationSpeed).
        private bool playing;
        private float startClock, stoppedAtClock = float.NaN, clearedAtClock = float.NegativeInfinity;
        private readonly List<(float at, int count)> emitted = new List<(float, int)>();

        public MainModule main => new MainModule(this);

        private float Clock => Time.time * simSpeed;
        private float EmissionStart => startClock + delay.Max;
        private float EmissionEnd => !float.IsNaN(stoppedAtClock) ? stoppedAtClock : EmissionStart + duration;
        private float AliveUntil => EmissionEnd + lifetime.Max;

        public bool isPlaying => playing && float.IsNaN(stoppedAtClock) && Clock < AliveUntil;

        private IEnumerable<ParticleSystem> Family(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var ps in Family(withChildren)) ps.PlaySelf(); }

        private void PlaySelf()
        {
            if (isPlaying) return;
            playing = true;
            stoppedAtClock = float.NaN;
            startClock = Clock;
        }

        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Family(withChildren))
            {
                if (!ps.playing) continue;
                ps.stoppedAtClock = Math.Min(ps.Clock, ps.EmissionEnd);
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.ClearSelf();
            }
        }

        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var ps in Family(withChildren)) ps.ClearSelf(); }

        private void ClearSelf()
        {
            clearedAtClock = Clock;
            emitted.Clear();
            if (!float.IsNaN(stoppedAtClock)) playing = false;
        }

        public bool IsAlive(bool withChildren) => Family(withChildren).Any(ps => ps.AliveSelf);

        private bool AliveSelf
        {
            get
            {
                float now = Clock;
                if (emitted.Any(e => e.at > now - lifetime.Max && e.at > clearedAtClock)) return true;
                if (!playing) return false;
                if (now < EmissionEnd) return true;
                return now < AliveUntil && EmissionEnd > clearedAtClock;
            }
        }

        private void OnEnable() { if (playOnAwakeValue) PlaySelf(); }
        private void OnDisable() { playing = false; emitted.Clear(); }
    }
}
