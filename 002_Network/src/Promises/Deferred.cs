using System;
using System.Collections.Generic;

namespace Promises
{
    /// <summary>
    /// A promise its owner settles: Success with the value, Fail or Cancel with an optional text.
    /// </summary>
    public class Deferred<TSuccess> : Promise<TSuccess>
    {
        /// <summary>
        /// Runs the Timeout countdowns; created on first use.
        /// </summary>
        private static PromiseTimer m_Timer;

        private TSuccess m_Value;

        public void Success(TSuccess _Value)
        {
            if (!IsResolved)
            {
                m_Value = _Value;
            }
            SetSucceeded();
        }

        /// <summary>
        /// Succeeds with the default value, for promises that carry none.
        /// </summary>
        public void Success()
        {
            Success(default(TSuccess));
        }

        public void Fail(string _Reason)
        {
            SetFailed(_Reason);
        }

        public void Fail()
        {
            SetFailed(null);
        }

        public void Cancel(string _Reason)
        {
            SetCancelled(_Reason);
        }

        public void Cancel()
        {
            SetCancelled(null);
        }

        /// <summary>
        /// Declared again here so that passing a Deferred's Cancel method group, which has both a ()
        /// and a (string) form, picks the (string) form instead of being ambiguous with
        /// OnCancel(Action): overload resolution prefers an applicable method of the derived class.
        /// </summary>
        public new Promise OnCancel(Action<string> _Callback)
        {
            return base.OnCancel(_Callback);
        }

        public override Promise<TSuccess> OnSuccess(Action<TSuccess> _Callback)
        {
            AddCallback(() =>
            {
                if (IsSuccess)
                {
                    _Callback(m_Value);
                }
            });
            return this;
        }

        public override Promise<TSuccess> OnSuccess(IEnumerable<Action<TSuccess>> _Callbacks)
        {
            foreach (Action<TSuccess> callback in _Callbacks)
            {
                OnSuccess(callback);
            }
            return this;
        }

        public override Promise<TSuccess> OnResolved(IEnumerable<Action> _Callbacks)
        {
            foreach (Action callback in _Callbacks)
            {
                OnResolved(callback);
            }
            return this;
        }

        /// <summary>
        /// Cancels the promise if it is still pending after _Seconds of game time.
        /// </summary>
        public void Timeout(float _Seconds)
        {
            if (m_Timer == null)
            {
                m_Timer = PluginUtility.CreateSinglton<PromiseTimer>();
            }
            m_Timer.CancelInTime(this, _Seconds);
        }

        /// <summary>
        /// A promise that succeeds once all of _Promises have succeeded, and fails or cancels as
        /// soon as one of them does.
        /// </summary>
        public static Deferred When(params Promise[] _Promises)
        {
            Deferred all = new Deferred();
            int left = _Promises.Length;
            foreach (Promise promise in _Promises)
            {
                promise.OnFail(s => { if (!all.IsResolved) all.Fail(s); });
                promise.OnCancel(s => { if (!all.IsResolved) all.Cancel(s); });
                promise.OnSuccess(() =>
                {
                    left--;
                    if (left == 0 && !all.IsResolved)
                    {
                        all.Success();
                    }
                });
            }
            if (_Promises.Length == 0)
            {
                all.Success();
            }
            return all;
        }
    }
}
