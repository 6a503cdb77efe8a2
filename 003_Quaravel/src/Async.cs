/*
 * Implements single-threaded callback futures. An Async completes once: callbacks registered with
 * Wait before that run in registration order at completion, and later ones run immediately. Then
 * chains work by returning a proxy that completes after the continuation has run, or, when the
 * continuation returns another Async, after that inner one completes. Async<TResult> carries a
 * value the same way, and AsyncGroupProxy and WaitMultiple join several futures. All callbacks run
 * synchronously inside Complete or Wait.
 */
using System.Collections.Generic;
using System;

namespace Quaravel
{

    public class Async
    {
        private bool _completed = false;

        //Callbacks
        List<System.Action> _waitCallbacks = new List<System.Action>();

        public Async() {}

        public bool IsCompleted { get { return this._completed; } }

        public static Async MakePrecompleted() {
            var async = new Async();
            async.Complete();
            return async;
        }

        public static Async<T> MakePrecompleted<T>(T result) {
            return Async<T>.MakePrecompleted(result);
        }

        /// <summary>
        /// Only the first call runs the callbacks; the list is then set to null and every later
        /// Wait takes the immediate path.
        /// </summary>
        public void Complete()
        {
            if (_completed == false)
            {
                _completed = true;
                if (_waitCallbacks != null)
                {
                    // _completed is already true here, so a callback that calls Wait during this
                    // loop runs directly and the list never grows while it is being walked.
                    for (var i = 0; i < _waitCallbacks.Count; i++)
                    {
                        _waitCallbacks[i]();
                    }
                    _waitCallbacks = null;
                }
            }
        }

        public void Wait(System.Action callback)
        {
            if (_completed)
            {
                callback();
            }
            else
            {
                _waitCallbacks.Add(callback);
            }
        }

        /// <summary>
        /// The returned proxy completes only after continuation has run, so a chain of Thens runs
        /// strictly in sequence.
        /// </summary>
        public Async Then(System.Action continuation)
        {
            var proxy = new Async();
            this.Wait(() => {
                continuation();
                proxy.Complete();
            });
            return proxy;
        }

        public Async<TNewResult> Then<TNewResult>(System.Func<TNewResult> continuation)
        {
            var proxy = new Async<TNewResult>();
            this.Wait(() => {
                proxy.Complete(continuation());
            });
            return proxy;
        }

        /// <summary>
        /// Flattens a nested future: the proxy waits for this one and then for the Async the
        /// continuation returns, giving callers a single future for both steps.
        /// </summary>
        public Async Then(System.Func<Async> continuation)
        {
            var proxy = new Async();
            this.Wait(() => {
                continuation().Wait(() => {
                    proxy.Complete();
                });
            });
            return proxy;
        }

        public Async<TNewResult> Then<TNewResult>(System.Func<Async<TNewResult>> continuation)
        {
            var proxy = new Async<TNewResult>();
            this.Wait(() => {
                continuation().Wait((v) => {
                    proxy.Complete(v);
                });
            });
            return proxy;
        }

        public static void WaitMultiple(IEnumerable<Async> asyncs, System.Action callback)
        {
            Group(asyncs).Wait(callback);
        }

        public static Async Group(IEnumerable<Async> asyncs)
        {
            return new AsyncGroupProxy(asyncs);
        }

        public static void WaitMultiple<T>(IEnumerable<Async<T>> asyncs, System.Action<List<T>> callback)
        {
            WaitMultiple<T>(asyncs, callback, new List<T>());
        }

        /// <summary>
        /// Scans the futures in order, adding each completed one's result and dropping it from
        /// asyncsLeft. At the first pending future it waits, then reruns on the remainder, which
        /// still starts with that future. Example: A done, B pending, C done adds A's result and
        /// waits on B; the rerun over [B, C] adds both, and the callback receives [A, B, C] in
        /// input order.
        /// </summary>
        private static void WaitMultiple<T>(IEnumerable<Async<T>> asyncs, System.Action<List<T>> callback, List<T> results)
        {
            var asyncsLeft = new List<Async<T>>(asyncs);

            foreach (var async in asyncs)
            {
                if (async.IsCompleted == false)
                {
                    async.Wait((a) => {
                        WaitMultiple<T>(asyncsLeft, callback, results);
                    });
                    return;
                }

                results.Add(async.Result);
                asyncsLeft.Remove(async);
            }

            callback(results);
        }
    }

    /// <summary>
    /// Completion stores a value here; Result reads default(TResult) until Complete is called.
    /// </summary>
    public class Async<TResult>
    {
        TResult _result = default(TResult);
        List<System.Action<TResult>> _waitCallbacks = new List<System.Action<TResult>>();

        public Async() { }

        public bool IsCompleted { get; private set; }

        public static Async<TResult> MakePrecompleted(TResult synchronousResult)
        {
            var asyncResult = new Async<TResult>();
            asyncResult.Complete(synchronousResult);
            return asyncResult;
        }

        public TResult Result { get { return _result; } }

        /// <summary>
        /// The first call wins: a later Complete with another value is ignored, and the instance is
        /// returned either way.
        /// </summary>
        public Async<TResult> Complete(TResult result)
        {
            if (IsCompleted == false)
            {
                _result = result;
                IsCompleted = true;
                if (_waitCallbacks != null)
                {
                    for (var i = 0; i < _waitCallbacks.Count; i++)
                    {
                        _waitCallbacks[i](_result);
                    }
                    _waitCallbacks = null;
                }
            }
            return this;
        }

        public void Wait(System.Action<TResult> callback)
        {
            if (IsCompleted)
            {
                callback(_result);
            }
            else
            {
                _waitCallbacks.Add(callback);
            }
        }

        public Async Then(System.Action<TResult> continuation)
        {
            var proxy = new Async();
            this.Wait((TResult v) => {
                continuation(v);
                proxy.Complete();
            });
            return proxy;
        }

        public Async<TNewResult> Then<TNewResult>(System.Func<TResult, TNewResult> continuation)
        {
            var proxy = new Async<TNewResult>();
            this.Wait((TResult v) => {
                proxy.Complete(continuation(v));
            });
            return proxy;
        }

        public Async Then(System.Func<TResult, Async> continuation)
        {
            var proxy = new Async();
            this.Wait((TResult v) => {
                continuation(v).Wait(() => {
                    proxy.Complete();
                });
            });
            return proxy;
        }

        public Async<TNewResult> Then<TNewResult>(System.Func<TResult, Async<TNewResult>> continuation)
        {
            var proxy = new Async<TNewResult>();
            this.Wait((TResult v) => {
                continuation(v).Wait((w) => {
                    proxy.Complete(w);
                });
            });
            return proxy;
        }
    }

    /// <summary>
    /// Completes once every member has completed.
    /// </summary>
    class AsyncGroupProxy : Async
    {
        List<Async> _asyncs;

        public AsyncGroupProxy(IEnumerable<Async> asyncs)
        {
            _asyncs = new List<Async>(asyncs);
            // With no members no callback would ever fire, so the group completes immediately.
            if (_asyncs.Count == 0) {
                this.Complete();
            } else {
                for (var i = 0; i < _asyncs.Count; i++)
                {
                    // A member that is already complete calls CheckCompletion right away, so the
                    // group can complete during construction; later checks do nothing because
                    // Complete ignores repeat calls.
                    _asyncs[i].Wait(this.CheckCompletion);
                }
            }
        }

        /// <summary>
        /// Rescans all members on each member completion, so only the last one to finish finds none
        /// pending and completes the group.
        /// </summary>
        void CheckCompletion()
        {
            for (var i = 0; i < _asyncs.Count; i++)
            {
                if (_asyncs[i].IsCompleted == false){
                    return;
                }
            }
            this.Complete();
        }
    }

}
