// Stand-in for the Unity engine's coroutines and yield instructions: stepped once a frame on virtual time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Func<bool> Waiting;
        internal float WakeTime = -1f;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            Owner = owner;
            Root = root;
            Stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            running.Add(co);
            Step(co); // runs to its first yield at once, as Unity does
            return co;
        }

        public static void Stop(Coroutine co)
        {
            if (co == null) return;
            co.Done = true;
            running.Remove(co);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.Where(c => ReferenceEquals(c.Owner, owner)).ToList()) Stop(co);
        }

        public static void Clear() => running.Clear();

        public static bool HasTimedWaitWithin(float horizon) =>
            running.Any(c => !c.Done && (c.Waiting == null || (c.WakeTime >= 0 && c.WakeTime <= Time.time + horizon)));

        public static void StepAll()
        {
            foreach (var co in running.ToArray())
            {
                if (co.Done) continue;
                if (!co.Owner || !co.Owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                if (co.Waiting != null && !co.Waiting()) continue;
                Step(co);
            }
        }

        private static void Step(Coroutine co)
        {
            co.Waiting = null;
            co.WakeTime = -1f;
            while (!co.Done && co.Stack.Count > 0)
            {
                var top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.Owner);
                    Stop(co);
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    continue;
                }
                if (top is CustomYieldInstruction) { co.Waiting = WaitCustom(co, top); return; }
                var current = top.Current;
                switch (current)
                {
                    case null:
                        co.Waiting = NextFrame();
                        return;
                    case WaitForSeconds w:
                        var wake = Time.time + w.Seconds;
                        co.WakeTime = wake;
                        co.Waiting = () => Time.time >= wake;
                        return;
                    case Coroutine other:
                        co.Waiting = () => other.Done;
                        return;
                    case AsyncOperation op:
                        co.Waiting = () => op.isDone;
                        return;
                    case IEnumerator nested:
                        co.Stack.Push(nested);
                        continue;
                    // Any other yielded value resumes after one frame here, whereas Unity resumes
                    // WaitForEndOfFrame later in the same frame and WaitForFixedUpdate after the
                    // next physics step.
                    default:
                        co.Waiting = NextFrame();
                        return;
                }
            }
            if (co.Stack.Count == 0) { co.Done = true; running.Remove(co); }
        }

        // A custom instruction is asked again each frame; when it stops waiting, the coroutine goes on.
        private static Func<bool> WaitCustom(Coroutine co, IEnumerator instruction) => () =>
        {
            if (instruction.MoveNext()) return false;
            if (co.Stack.Count > 0 && co.Stack.Peek() == instruction) co.Stack.Pop();
            return true;
        };

        private static Func<bool> NextFrame()
        {
            int frame = Time.frameCount;
            return () => Time.frameCount > frame;
        }
    }
}
