// Stand-in for the RSG promise library: Promise and Promise<T> settle once, run their handlers
// in order once settled (at once if already settled), and pass a rejection down the chain until
// a Catch takes it. An exception thrown in a handler rejects the promise that handler returns.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public enum PromiseState { Pending, Rejected, Resolved }

    public interface IPromise<T>
    {
        IPromise<R> Then<R>(Func<T, IPromise<R>> onResolved);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise Then(Action<T> onResolved);
        IPromise Then(Action<T> onResolved, Action<Exception> onRejected);
        IPromise<R> Transform<R>(Func<T, R> transform);
        IPromise<T> Catch(Action<Exception> onRejected);
        void Done(Action<T> onResolved);
        void Done();
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise<R> Then<R>(Func<IPromise<R>> onResolved);
        IPromise Then(Action onResolved, Action<Exception> onRejected);
        IPromise Catch(Action<Exception> onRejected);
        void Done(Action onResolved);
        void Done();
    }

    public class Promise<T> : IPromise<T>
    {
        readonly List<Action> waiting = new List<Action>();
        T value;
        Exception error;

        public PromiseState CurState { get; private set; }

        public Promise() { }

        public Promise(Action<Action<T>, Action<Exception>> resolver)
        {
            try { resolver(Resolve, Reject); }
            catch (Exception e) { Reject(e); }
        }

        public static IPromise<T> Resolved(T value)
        {
            Promise<T> p = new Promise<T>();
            p.Resolve(value);
            return p;
        }

        public static IPromise<T> Rejected(Exception e)
        {
            Promise<T> p = new Promise<T>();
            p.Reject(e);
            return p;
        }

        public void Resolve(T value) => Settle(PromiseState.Resolved, value, null);

        public void Reject(Exception e) => Settle(PromiseState.Rejected, default, e);

        void Settle(PromiseState state, T v, Exception e)
        {
            if (CurState != PromiseState.Pending) return;
            value = v;
            error = e;
            CurState = state;
            Action[] handlers = waiting.ToArray();
            waiting.Clear();
            foreach (Action h in handlers) h();
        }

        /// <summary>Runs one of the two once settled; a throw from it rejects the returned promise.</summary>
        IPromise<R> Chain<R>(Action<T, Promise<R>> onResolved, Action<Exception, Promise<R>> onRejected)
        {
            Promise<R> next = new Promise<R>();
            Action run = () =>
            {
                try
                {
                    if (CurState == PromiseState.Resolved) onResolved(value, next);
                    else onRejected(error, next);
                }
                catch (Exception e) { next.Reject(e); }
            };
            if (CurState == PromiseState.Pending) waiting.Add(run); else run();
            return next;
        }

        public IPromise<R> Then<R>(Func<T, IPromise<R>> onResolved) =>
            Chain<R>((v, next) => onResolved(v).Then(next.Resolve, next.Reject), (e, next) => next.Reject(e));

        public IPromise Then(Func<T, IPromise> onResolved) =>
            Promise.Wrap(Chain<object>((v, next) => onResolved(v).Then(() => next.Resolve(null), next.Reject), (e, next) => next.Reject(e)));

        public IPromise Then(Action<T> onResolved) => Then(onResolved, null);

        public IPromise Then(Action<T> onResolved, Action<Exception> onRejected) =>
            Promise.Wrap(Chain<object>((v, next) => { onResolved(v); next.Resolve(null); },
                (e, next) => { if (onRejected == null) next.Reject(e); else { onRejected(e); next.Resolve(null); } }));

        public IPromise<R> Transform<R>(Func<T, R> transform) =>
            Chain<R>((v, next) => next.Resolve(transform(v)), (e, next) => next.Reject(e));

        /// <summary>Handles a rejection; the returned promise resolves with the value either way (default after a rejection).</summary>
        public IPromise<T> Catch(Action<Exception> onRejected) =>
            Chain<T>((v, next) => next.Resolve(v), (e, next) => { onRejected(e); next.Resolve(default); });

        public void Done(Action<T> onResolved) => Then(onResolved).Done();

        /// <summary>Ends the chain: a rejection nobody caught is logged.</summary>
        public void Done() => Catch(e => UnityEngine.Debug.LogError(e));

        public static IPromise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            IPromise<T>[] all = promises.ToArray();
            Promise<IEnumerable<T>> result = new Promise<IEnumerable<T>>();
            T[] values = new T[all.Length];
            int left = all.Length;
            if (left == 0) result.Resolve(values);
            for (int i = 0; i < all.Length; i++)
            {
                int index = i;
                all[i].Then(v =>
                {
                    values[index] = v;
                    if (--left == 0) result.Resolve(values);
                }, result.Reject);
            }
            return result;
        }
    }

    /// <summary>A promise without a value: a Promise&lt;object&gt; underneath.</summary>
    public class Promise : IPromise
    {
        readonly IPromise<object> inner;

        public Promise() { inner = new Promise<object>(); }

        Promise(IPromise<object> inner) { this.inner = inner; }

        internal static IPromise Wrap(IPromise<object> p) => new Promise(p);

        public PromiseState CurState => ((Promise<object>)inner).CurState;

        public static IPromise Resolved()
        {
            Promise p = new Promise();
            p.Resolve();
            return p;
        }

        public static IPromise Rejected(Exception e)
        {
            Promise p = new Promise();
            p.Reject(e);
            return p;
        }

        public void Resolve() => ((Promise<object>)inner).Resolve(null);

        public void Reject(Exception e) => ((Promise<object>)inner).Reject(e);

        public IPromise Then(Action onResolved) => inner.Then(_ => onResolved());

        public IPromise Then(Func<IPromise> onResolved) => inner.Then(_ => onResolved());

        public IPromise<R> Then<R>(Func<IPromise<R>> onResolved) => inner.Then(_ => onResolved());

        public IPromise Then(Action onResolved, Action<Exception> onRejected) => inner.Then(_ => onResolved(), onRejected);

        public IPromise Catch(Action<Exception> onRejected) => Wrap(inner.Catch(onRejected));

        public void Done(Action onResolved) => inner.Done(_ => onResolved());

        public void Done() => inner.Done();

        public static IPromise All(IEnumerable<IPromise> promises)
        {
            IPromise[] all = promises.ToArray();
            Promise result = new Promise();
            int left = all.Length;
            if (left == 0) result.Resolve();
            foreach (IPromise p in all)
            {
                p.Then(() => { if (--left == 0) result.Resolve(); }, result.Reject);
            }
            return result;
        }
    }
}
