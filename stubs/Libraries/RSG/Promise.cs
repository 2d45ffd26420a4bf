// Stand-in for RSG C# Promises (RSG.Promise, RSG.Promise<T>): pending/resolved/rejected promises whose
// handlers run synchronously when the promise settles (or at once when it already has), with Then chaining,
// Catch, Done (rejections reaching Done go to Promise.UnhandledException, else Debug.LogException), Finally,
// Resolved/Rejected and All.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public enum PromiseState { Pending, Rejected, Resolved }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
    }

    public class PromiseStateException : Exception
    {
        public PromiseStateException(string message) : base(message) { }
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Then(Action onResolved, Action<Exception> onRejected);
        IPromise Then(Func<IPromise> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved);
        IPromise Catch(Action<Exception> onRejected);
        IPromise Finally(Action onComplete);
        void Done();
        void Done(Action onResolved);
        void Done(Action onResolved, Action<Exception> onRejected);
    }

    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
        IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected);
        IPromise Then(Func<PromisedT, IPromise> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform);
        IPromise Catch(Action<Exception> onRejected);
        IPromise<PromisedT> Catch(Func<Exception, PromisedT> onRejected);
        IPromise<PromisedT> Finally(Action onComplete);
        void Done();
        void Done(Action<PromisedT> onResolved);
        void Done(Action<PromisedT> onResolved, Action<Exception> onRejected);
    }

    // What the two promise kinds share: the state, the handlers waiting for it, and the unhandled-rejection report.
    public abstract class PromiseBase
    {
        public static event EventHandler<ExceptionEventArgs> UnhandledException;

        public PromiseState CurState { get; protected set; } = PromiseState.Pending;
        protected Exception rejectionException;
        private List<(Action resolved, Action<Exception> rejected)> handlers = new List<(Action, Action<Exception>)>();

        // Runs onResolved / onRejected when the promise settles (now, if it already has).
        protected void Listen(Action onResolved, Action<Exception> onRejected)
        {
            if (CurState == PromiseState.Resolved) onResolved();
            else if (CurState == PromiseState.Rejected) onRejected(rejectionException);
            else handlers.Add((onResolved, onRejected));
        }

        protected void Settle(PromiseState state, Exception ex)
        {
            if (CurState != PromiseState.Pending)
                throw new PromiseStateException($"Attempt to {(state == PromiseState.Resolved ? "resolve" : "reject")} a promise that is already in state: {CurState}, a promise can only be settled once.");
            rejectionException = ex;
            CurState = state;
            var list = handlers;
            handlers = new List<(Action, Action<Exception>)>();
            foreach (var h in list)
            {
                if (state == PromiseState.Resolved) h.resolved(); else h.rejected(ex);
            }
        }

        internal static void PropagateUnhandledException(object sender, Exception ex)
        {
            // With no subscriber this stub logs the exception; RSG drops it silently when nothing
            // listens to UnhandledException.
            var handler = UnhandledException;
            if (handler != null) handler(sender, new ExceptionEventArgs(ex));
            else UnityEngine.Debug.LogException(ex);
        }

        // Runs a handler; what it throws rejects the next promise (or goes on up once that one has settled).
        protected static void Guard(Action<Exception> reject, Action body)
        {
            try { body(); }
            catch (Exception e)
            {
                if (reject.Target is PromiseBase next && next.CurState != PromiseState.Pending) throw;
                reject(e);
            }
        }

        static PromiseBase()
        {
            // Subscribers are cleared whenever EngineLoop.ResetHooks fires, which RSG never does
            // on its own.
            UnityEngine.EngineLoop.ResetHooks += () => UnhandledException = null;
        }
    }

    public class Promise : PromiseBase, IPromise
    {
        public Promise() { }

        public Promise(Action<Action, Action<Exception>> resolver)
        {
            try { resolver(Resolve, Reject); }
            catch (Exception e) { Reject(e); }
        }

        public void Resolve() => Settle(PromiseState.Resolved, null);
        public void Reject(Exception ex) => Settle(PromiseState.Rejected, ex ?? new ArgumentNullException(nameof(ex)));

        public static IPromise Resolved() { var p = new Promise(); p.Resolve(); return p; }

        // Resolves when every promise has resolved; rejects with the first rejection.
        public static IPromise All(params IPromise[] promises) => All((IEnumerable<IPromise>)promises);

        public static IPromise All(IEnumerable<IPromise> promises)
        {
            var list = promises.ToList();
            if (list.Count == 0) return Resolved();
            var result = new Promise();
            int left = list.Count;
            foreach (var p in list)
            {
                p.Then(() => { if (--left == 0 && result.CurState == PromiseState.Pending) result.Resolve(); },
                    ex => { if (result.CurState == PromiseState.Pending) result.Reject(ex); });
            }
            return result;
        }

        public IPromise Then(Action onResolved) => Then(onResolved, null);

        public IPromise Then(Action onResolved, Action<Exception> onRejected)
        {
            var next = new Promise();
            Listen(() => Guard(next.Reject, () => { onResolved?.Invoke(); next.Resolve(); }),
                ex =>
                {
                    if (onRejected == null) { next.Reject(ex); return; }
                    Guard(next.Reject, () => { onRejected(ex); next.Resolve(); });
                });
            return next;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            var next = new Promise();
            Listen(() => Guard(next.Reject, () => Chain(onResolved(), next)), next.Reject);
            return next;
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved)
        {
            var next = new Promise<ConvertedT>();
            Listen(() => Guard(next.Reject, () => Promise<ConvertedT>.Chain(onResolved(), next)), next.Reject);
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            Listen(next.Resolve, ex => Guard(next.Reject, () => { onRejected(ex); next.Resolve(); }));
            return next;
        }

        public IPromise Finally(Action onComplete)
        {
            var next = new Promise();
            Listen(() => Guard(next.Reject, () => { onComplete(); next.Resolve(); }),
                ex => Guard(next.Reject, () => { onComplete(); next.Reject(ex); }));
            return next;
        }

        public void Done() => Listen(() => { }, ex => PropagateUnhandledException(this, ex));
        public void Done(Action onResolved) => Then(onResolved).Done();
        public void Done(Action onResolved, Action<Exception> onRejected) => Then(onResolved, onRejected).Done();

        // Settles `next` as `inner` settles (a null inner promise counts as resolved).
        internal static void Chain(IPromise inner, Promise next)
        {
            // A null inner promise resolves next here; RSG calls Then on the returned promise, so
            // a null return there rejects next with a NullReferenceException.
            if (inner == null) { next.Resolve(); return; }
            inner.Then(next.Resolve, next.Reject);
        }
    }

    public class Promise<PromisedT> : PromiseBase, IPromise<PromisedT>
    {
        private PromisedT value;

        public Promise() { }

        public Promise(Action<Action<PromisedT>, Action<Exception>> resolver)
        {
            try { resolver(Resolve, Reject); }
            catch (Exception e) { Reject(e); }
        }

        public void Resolve(PromisedT v) { if (CurState == PromiseState.Pending) value = v; Settle(PromiseState.Resolved, null); }
        public void Reject(Exception ex) => Settle(PromiseState.Rejected, ex ?? new ArgumentNullException(nameof(ex)));

        public static IPromise<PromisedT> Resolved(PromisedT v) { var p = new Promise<PromisedT>(); p.Resolve(v); return p; }
        public static IPromise<PromisedT> Rejected(Exception ex) { var p = new Promise<PromisedT>(); p.Reject(ex); return p; }

        public static IPromise<IEnumerable<PromisedT>> All(params IPromise<PromisedT>[] promises) => All((IEnumerable<IPromise<PromisedT>>)promises);

        public static IPromise<IEnumerable<PromisedT>> All(IEnumerable<IPromise<PromisedT>> promises)
        {
            var list = promises.ToList();
            var values = new PromisedT[list.Count];
            if (list.Count == 0) return Promise<IEnumerable<PromisedT>>.Resolved(values);
            var result = new Promise<IEnumerable<PromisedT>>();
            int left = list.Count;
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                list[i].Then(v => { values[index] = v; if (--left == 0 && result.CurState == PromiseState.Pending) result.Resolve(values); },
                    ex => { if (result.CurState == PromiseState.Pending) result.Reject(ex); });
            }
            return result;
        }

        private void Listen(Action<PromisedT> onResolved, Action<Exception> onRejected) => Listen(() => onResolved(value), onRejected);

        public IPromise Then(Action<PromisedT> onResolved) => Then(onResolved, null);

        public IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected)
        {
            var next = new Promise();
            Listen(v => Guard(next.Reject, () => { onResolved?.Invoke(v); next.Resolve(); }),
                ex =>
                {
                    if (onRejected == null) { next.Reject(ex); return; }
                    Guard(next.Reject, () => { onRejected(ex); next.Resolve(); });
                });
            return next;
        }

        public IPromise Then(Func<PromisedT, IPromise> onResolved)
        {
            var next = new Promise();
            Listen(v => Guard(next.Reject, () => Promise.Chain(onResolved(v), next)), next.Reject);
            return next;
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
        {
            var next = new Promise<ConvertedT>();
            Listen(v => Guard(next.Reject, () => Promise<ConvertedT>.Chain(onResolved(v), next)), next.Reject);
            return next;
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
        {
            var next = new Promise<ConvertedT>();
            Listen(v => Guard(next.Reject, () => next.Resolve(transform(v))), next.Reject);
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            Listen(_ => next.Resolve(), ex => Guard(next.Reject, () => { onRejected(ex); next.Resolve(); }));
            return next;
        }

        public IPromise<PromisedT> Catch(Func<Exception, PromisedT> onRejected)
        {
            var next = new Promise<PromisedT>();
            Listen(next.Resolve, ex => Guard(next.Reject, () => next.Resolve(onRejected(ex))));
            return next;
        }

        public IPromise<PromisedT> Finally(Action onComplete)
        {
            var next = new Promise<PromisedT>();
            Listen(v => Guard(next.Reject, () => { onComplete(); next.Resolve(v); }),
                ex => Guard(next.Reject, () => { onComplete(); next.Reject(ex); }));
            return next;
        }

        public void Done() => Listen(_ => { }, ex => PropagateUnhandledException(this, ex));
        public void Done(Action<PromisedT> onResolved) => Then(onResolved).Done();
        public void Done(Action<PromisedT> onResolved, Action<Exception> onRejected) => Then(onResolved, onRejected).Done();

        internal static void Chain(IPromise<PromisedT> inner, Promise<PromisedT> next)
        {
            if (inner == null) { next.Resolve(default); return; }
            inner.Then(next.Resolve, next.Reject);
        }
    }
}
