// Stand-in for UniRx's core operators (Create, Where, Select, First, Take, TakeUntil, Merge, SelectMany,
// Publish/RefCount...). Written here rather than taken from System.Reactive because UniRx, unlike
// System.Reactive, keeps a subscription alive when a subscriber's handler throws: the exception goes back
// to the event source (a UnityEvent logs it) and the next click still arrives.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    public static partial class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Create<T>(o =>
            source.Subscribe(new Relay<T>(v =>
            {
                bool pass;
                try { pass = predicate(v); } catch (Exception e) { o.OnError(e); return; }
                if (pass) o.OnNext(v);
            }, o.OnError, o.OnCompleted)));

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Create<TR>(o =>
            source.Subscribe(new Relay<T>(v =>
            {
                TR r;
                try { r = selector(v); } catch (Exception e) { o.OnError(e); return; }
                o.OnNext(r);
            }, o.OnError, o.OnCompleted)));

        public static IObservable<T> First<T>(this IObservable<T> source) => FirstCore(source, true);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => FirstCore(source.Where(predicate), true);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => FirstCore(source, false);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) => FirstCore(source.Where(predicate), false);

        private static IObservable<T> FirstCore<T>(IObservable<T> source, bool throwIfEmpty) => Create<T>(o =>
        {
            bool done = false;
            return source.Subscribe(new Relay<T>(v =>
            {
                if (done) return;
                done = true;
                o.OnNext(v);
                o.OnCompleted();
            }, o.OnError, () =>
            {
                if (done) return;
                done = true;
                if (throwIfEmpty) o.OnError(new InvalidOperationException("sequence is empty"));
                else { o.OnNext(default); o.OnCompleted(); }
            }));
        });

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));
            if (count == 0) return Empty<T>();
            return Create<T>(o =>
            {
                int left = count;
                return source.Subscribe(new Relay<T>(v =>
                {
                    if (left <= 0) return;
                    left--;
                    o.OnNext(v);
                    if (left == 0) o.OnCompleted();
                }, o.OnError, o.OnCompleted));
            });
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Create<T>(o =>
            source.Subscribe(new Relay<T>(v =>
            {
                bool go;
                try { go = predicate(v); } catch (Exception e) { o.OnError(e); return; }
                if (go) o.OnNext(v); else o.OnCompleted();
            }, o.OnError, o.OnCompleted)));

        /// <summary>
        /// A negative count passes every item in this stub, where UniRx throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Create<T>(o =>
        {
            int left = count;
            return source.Subscribe(new Relay<T>(v => { if (left > 0) left--; else o.OnNext(v); }, o.OnError, o.OnCompleted));
        });

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Create<T>(o =>
        {
            bool stopped = false;
            var group = new CompositeDisposable();
            group.Add(other.Subscribe(new Relay<TOther>(_ => { stopped = true; o.OnCompleted(); }, e => { stopped = true; o.OnError(e); }, () => { })));
            if (!stopped) group.Add(source.Subscribe(o));
            return group;
        });

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Create<T>(o =>
            source.Subscribe(new Relay<T>(v =>
            {
                try { onNext(v); } catch (Exception e) { o.OnError(e); return; }
                o.OnNext(v);
            }, o.OnError, o.OnCompleted)));

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Create<T>(o => source.Subscribe(o));
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => source.Select(_ => Unit.Default);

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Merge((IEnumerable<IObservable<T>>)sources);

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new List<IObservable<T>> { first };
            all.AddRange(seconds);
            return Merge((IEnumerable<IObservable<T>>)all);
        }

        // Completes when every source has completed.
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Create<T>(o =>
        {
            var list = new List<IObservable<T>>(sources);
            var group = new CompositeDisposable();
            int active = list.Count + 1;
            var gate = new object();
            void Done() { bool last; lock (gate) last = --active == 0; if (last) o.OnCompleted(); }
            foreach (var s in list) group.Add(s.Subscribe(new Relay<T>(o.OnNext, o.OnError, Done)));
            Done();
            return group;
        });

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Create<TR>(o =>
        {
            var group = new CompositeDisposable();
            int active = 1;
            var gate = new object();
            void Done() { bool last; lock (gate) last = --active == 0; if (last) o.OnCompleted(); }
            group.Add(source.Subscribe(new Relay<T>(v =>
            {
                IObservable<TR> inner;
                try { inner = selector(v); } catch (Exception e) { o.OnError(e); return; }
                lock (gate) active++;
                group.Add(inner.Subscribe(new Relay<TR>(o.OnNext, o.OnError, Done)));
            }, o.OnError, Done)));
            return group;
        });

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) => new Connectable<T>(source);

        // Connects on the first subscriber and disconnects when the last one leaves.
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            var gate = new object();
            int count = 0;
            IDisposable connection = null;
            return Create<T>(o =>
            {
                var subscription = source.Subscribe(o);
                bool connect;
                lock (gate) connect = ++count == 1;
                if (connect) { var c = source.Connect(); lock (gate) connection = c; }
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    IDisposable toClose = null;
                    lock (gate) { if (--count == 0) { toClose = connection; connection = null; } }
                    toClose?.Dispose();
                });
            });
        }

        private sealed class Connectable<T> : IConnectableObservable<T>
        {
            private readonly IObservable<T> source;
            private readonly Subject<T> subject = new Subject<T>();
            private IDisposable connection;

            public Connectable(IObservable<T> source) { this.source = source; }
            public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);

            public IDisposable Connect()
            {
                lock (subject)
                {
                    if (connection == null)
                    {
                        var inner = source.Subscribe(subject);
                        connection = Disposable.Create(() => { lock (subject) connection = null; inner.Dispose(); });
                    }
                    return connection;
                }
            }
        }
    }

    // An observable from a subscribe function. After OnError or OnCompleted it forwards nothing more and
    // releases its upstream; an exception thrown by the observer's OnNext goes back to the caller.
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe ?? throw new ArgumentNullException(nameof(subscribe)); }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            var sink = new Sink(observer);
            sink.SetUpstream(subscribe(sink));
            return sink;
        }

        private sealed class Sink : IObserver<T>, IDisposable
        {
            private IObserver<T> observer;
            private IDisposable upstream;
            private bool stopped, disposed;

            public Sink(IObserver<T> observer) { this.observer = observer; }

            public void SetUpstream(IDisposable d)
            {
                bool now;
                lock (this) { now = disposed; if (!now) upstream = d; }
                if (now) d?.Dispose();
            }

            public void OnNext(T value)
            {
                if (stopped) return;
                observer?.OnNext(value);
            }

            public void OnError(Exception error)
            {
                if (stopped) return;
                stopped = true;
                var o = observer;
                Dispose();
                o?.OnError(error);
            }

            public void OnCompleted()
            {
                if (stopped) return;
                stopped = true;
                var o = observer;
                Dispose();
                o?.OnCompleted();
            }

            public void Dispose()
            {
                IDisposable d;
                lock (this)
                {
                    if (disposed) return;
                    disposed = true;
                    stopped = true;
                    d = upstream;
                    upstream = null;
                    observer = null;
                }
                d?.Dispose();
            }
        }
    }

    internal sealed class Relay<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;

        public Relay(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted;
        }

        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => onError(error);
        public void OnCompleted() => onCompleted();
    }
}
