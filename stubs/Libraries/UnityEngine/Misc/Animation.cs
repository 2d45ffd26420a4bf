// Stand-in for the Unity engine's animation: Animator (parameters, states and transitions kept in virtual
// time; nothing is posed), RuntimeAnimatorController (states and transitions set by code, since no
// controller assets exist here), AnimatorStateInfo and legacy Animation/AnimationClip.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Motion : Object { }

    public partial class AnimationClip : Motion
    {
        private float curvesLength = -1f;
        // A clip whose curves are not set (a blank one, as scene data makes) lasts one second.
        public float length => curvesLength >= 0f ? curvesLength : 1f;
        public WrapMode wrapMode { get; set; }
        public bool empty => curvesLength < 0f;
    }

    // A controller's states and transitions. Without controller assets, code (a scene builder or a test)
    // describes them: AddState, AddTransition. A controller with no states accepts any state name.
    public partial class RuntimeAnimatorController : Object
    {
        internal sealed class State { public string Name; public float Length; public bool Loop; public string Next; }
        internal sealed class Transition { public string From, To; public Func<Animator, bool> When; public int Trigger; }

        internal readonly List<State> States = new List<State>();
        internal readonly List<Transition> Transitions = new List<Transition>();
        public string defaultState { get; set; }

        // A state lasting `length` seconds at speed 1; when `next` is given and it does not loop, it goes there at its end.
        public RuntimeAnimatorController AddState(string name, float length = 1f, bool loop = false, string next = null)
        {
            States.RemoveAll(s => s.Name == name);
            States.Add(new State { Name = name, Length = length, Loop = loop, Next = next });
            defaultState ??= name;
            return this;
        }

        // From `from` (null: any state) to `to` when the trigger is set; the transition consumes it.
        public RuntimeAnimatorController AddTransition(string from, string to, string trigger)
        {
            Transitions.Add(new Transition { From = from, To = to, Trigger = Animator.StringToHash(trigger) });
            return this;
        }

        // From `from` (null: any state) to `to` while the condition on the parameters holds.
        public RuntimeAnimatorController AddTransition(string from, string to, Func<Animator, bool> when)
        {
            Transitions.Add(new Transition { From = from, To = to, When = when });
            return this;
        }

        internal State Find(string name) => States.FirstOrDefault(s => s.Name == name);
        internal State Find(int hash) => States.FirstOrDefault(s => Animator.StringToHash(s.Name) == hash || Animator.StringToHash("Base Layer." + s.Name) == hash);
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float speedMultiplier { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string n) => name != null && (n == name || n == "Base Layer." + name);
    }

    public partial class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private string stateName;
        private float stateLength = 1f;
        private bool stateLoop;
        private float enteredClock;   // clock value at which normalized time 0 was (re-anchored on speed changes)
        private float speedValue = 1f;
        private bool started;

        // FNV-1a of the UTF-8 bytes: stable across runs. The names hashed are remembered, for reporting.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
                names[(int)h] = name ?? "";
                return (int)h;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; started = false; }
        }

        public AnimatorUpdateMode updateMode { get; set; }

        private float Clock => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
        // Seconds of the current state played at the current speed.
        private float Elapsed => (Clock - enteredClock) * speedValue;

        private static int Key(string name) => StringToHash(name);

        public void SetTrigger(string name) => SetTrigger(Key(name));
        public void SetTrigger(int id) { triggers.Add(id); values[id] = true; }
        public void ResetTrigger(string name) => ResetTrigger(Key(name));
        public void ResetTrigger(int id) { triggers.Remove(id); values.Remove(id); }
        /// <summary>
        /// Any name or id is stored, because no parameter list exists here. Unity warns that the
        /// parameter does not exist when the controller has none of that name and type, and stores
        /// nothing.
        /// </summary>
        public void SetBool(string name, bool value) => values[Key(name)] = value;
        public void SetBool(int id, bool value) => values[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => values.TryGetValue(id, out var v) && v is bool b && b;

        public void Update(float deltaTime) { enteredClock -= deltaTime; Advance(); }

        /// <summary>
        /// layerIndex is ignored and speedMultiplier is fixed at 1, so every layer index reports
        /// the one state kept here. Unity keeps a state per layer and reports the multiplier
        /// parameter's value when the state uses one.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            return new AnimatorStateInfo
            {
                name = stateName,
                fullPathHash = stateName == null ? 0 : StringToHash("Base Layer." + stateName),
                shortNameHash = stateName == null ? 0 : StringToHash(stateName),
                normalizedTime = stateName == null || stateLength <= 0f ? 0f : Elapsed / stateLength,
                length = stateLength,
                speed = speedValue,
                speedMultiplier = 1f,
                loop = stateLoop,
            };
        }

        private void Enter(string name, int? hash, float normalizedTime)
        {
            StartIfNeeded();
            RuntimeAnimatorController.State s = null;
            if (controller != null && controller.States.Count > 0)
            {
                s = name != null ? controller.Find(name) : controller.Find(hash.Value);
                if (s == null) { Debug.LogWarning($"Animator.GotoState: State could not be found ({name ?? hash.ToString()})"); return; }
            }
            else if (name == null)
            {
                name = names.TryGetValue(hash.Value, out var known) ? known : hash.Value.ToString();
            }
            SetState(s?.Name ?? name, s?.Length ?? 1f, s?.Loop ?? false, Clock);
            if (!float.IsNegativeInfinity(normalizedTime) && speedValue != 0f) enteredClock -= normalizedTime * stateLength / speedValue;
        }

        private void SetState(string name, float length, bool loop, float atClock)
        {
            stateName = name; stateLength = length; stateLoop = loop; enteredClock = atClock;
        }

        private void StartIfNeeded()
        {
            if (started) return;
            started = true;
            var first = controller?.defaultState != null ? controller.Find(controller.defaultState) : null;
            if (first != null) SetState(first.Name, first.Length, first.Loop, Clock);
        }

        // Takes the controller's transitions that are due now (triggers, conditions, ends of states).
        private void Advance()
        {
            StartIfNeeded();
            if (controller == null) return;
            for (int guard = 0; guard < 32; guard++)
            {
                var t = controller.Transitions.FirstOrDefault(x =>
                    (x.From == null ? x.To != stateName : x.From == stateName) &&
                    (x.When != null ? x.When(this) : triggers.Contains(x.Trigger)));
                if (t != null)
                {
                    if (t.When == null) { triggers.Remove(t.Trigger); values.Remove(t.Trigger); }
                    var to = controller.Find(t.To);
                    SetState(t.To, to?.Length ?? 1f, to?.Loop ?? false, Clock);
                    continue;
                }
                var cur = stateName != null ? controller.Find(stateName) : null;
                if (cur != null && cur.Next != null && !cur.Loop && speedValue > 0f && Elapsed >= cur.Length)
                {
                    var next = controller.Find(cur.Next);
                    SetState(cur.Next, next?.Length ?? 1f, next?.Loop ?? false, enteredClock + cur.Length / speedValue);
                    continue;
                }
                break;
            }
        }
    }

    public partial class Avatar : Object { }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    // Legacy Animation: plays its clips for their length in virtual time.
    public partial class Animation : Behaviour, System.Collections.IEnumerable
    {
        private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private string playingName;
        private float startedAt;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationClip GetClip(string name) => clips.TryGetValue(name, out var c) ? c : (clip != null && clip.name == name ? clip : null);
        /// <summary>
        /// Yields the clips held in the name dictionary, which excludes the default clip unless it
        /// was put there too. Unity's Animation enumerates AnimationState objects instead, one for
        /// each of its clips including the default one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => clips.Values.GetEnumerator();

        private AnimationClip Current => playingName == null ? null : GetClip(playingName) ?? (playingName == "" ? clip : null);
        private bool Loops(AnimationClip c) => (wrapMode != WrapMode.Default ? wrapMode : c.wrapMode) is WrapMode.Loop or WrapMode.PingPong or WrapMode.ClampForever;

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) { if (clip == null) return false; playingName = ""; startedAt = Time.time; return true; }
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        public bool Play(string animation, PlayMode mode)
        {
            if (GetClip(animation) == null) return false;
            playingName = clips.ContainsKey(animation) ? animation : "";
            startedAt = Time.time;
            return true;
        }

        public void Stop() => playingName = null;

        private void OnEnable() { if (playAutomatically && clip != null) Play(); }
        private void OnDisable() => Stop();
    }
}
