// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0..T3>, UnityAction): runtime listeners called in
// order; what a listener throws is logged through Debug.LogException and the others still run.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // Listeners added at run time are not serialized, so Instantiate's copy starts with none (as in Unity).
    [Serializable]
    public abstract class UnityEventBase : ICloneableStandIn
    {
        private List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate d) { if (d != null) listeners.Add(d); }

        protected void RemoveDelegate(Delegate d)
        {
            if (d == null) return;
            listeners.RemoveAll(x => x.Equals(d));
        }

        public void RemoveAllListeners() => listeners.Clear();

        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (var d in listeners.ToArray())
            {
                try { call(d); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        object ICloneableStandIn.CloneForCopy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            return copy;
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        /// <summary>
        /// This stub defines no AddListener, RemoveListener or Invoke for the three- and
        /// four-argument events, so only RemoveAllListeners can be called on them; in Unity these
        /// take and invoke listeners like the shorter forms.
        /// </summary>
        public UnityEvent() { }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public UnityEvent() { }
    }
}
