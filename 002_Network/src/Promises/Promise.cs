using System;
using System.Collections.Generic;

namespace Promises
{
    /// <summary>
    /// The outcome of an asynchronous operation: pending until it succeeds, fails or is cancelled,
    /// then settled for good. Callbacks run in the order they were added, once; a callback added
    /// after the outcome runs at once. An exception thrown by a callback is logged and does not stop
    /// the others. Deferred&lt;T&gt; is the side that settles it.
    /// </summary>
    public abstract class Promise
    {
        private enum State
        {
            Pending,
            Succeeded,
            Failed,
            Cancelled
        }

        private State m_State = State.Pending;

        /// <summary>
        /// The text given with Fail or Cancel (may be null).
        /// </summary>
        private string m_Reason;

        private readonly List<Action> m_Callbacks = new List<Action>();

        public bool IsResolved
        {
            get { return m_State != State.Pending; }
        }

        public bool IsSuccess
        {
            get { return m_State == State.Succeeded; }
        }

        public bool IsFailed
        {
            get { return m_State == State.Failed; }
        }

        public bool IsCancelled
        {
            get { return m_State == State.Cancelled; }
        }

        public Promise OnSuccess(Action _Callback)
        {
            return On(State.Succeeded, _Reason => _Callback());
        }

        public Promise OnFail(Action<string> _Callback)
        {
            return On(State.Failed, _Callback);
        }

        public Promise OnFail(Action _Callback)
        {
            return OnFail(_Reason => _Callback());
        }

        public Promise OnCancel(Action<string> _Callback)
        {
            return On(State.Cancelled, _Callback);
        }

        public Promise OnCancel(Action _Callback)
        {
            return OnCancel(_Reason => _Callback());
        }

        /// <summary>
        /// Runs on any outcome.
        /// </summary>
        public Promise OnResolved(Action _Callback)
        {
            AddCallback(_Callback);
            return this;
        }

        /// <summary>
        /// Returns a promise that fails or cancels whenever this one does, and on success settles as
        /// the promise _ThenPromiseFactory then makes.
        /// </summary>
        public Deferred<TSuccess> Then<TSuccess>(Func<Promise<TSuccess>> _ThenPromiseFactory)
        {
            Deferred settled = new Deferred();
            OnFail(s => { settled.Fail(s); });
            OnCancel(s => { settled.Cancel(s); });
            OnSuccess(() => settled.Success());
            return settled.Then(_Value => _ThenPromiseFactory());
        }

        /// <summary>
        /// Runs _Callback with the reason once the promise ends in _State.
        /// </summary>
        private Promise On(State _State, Action<string> _Callback)
        {
            AddCallback(() =>
            {
                if (m_State == _State)
                {
                    _Callback(m_Reason);
                }
            });
            return this;
        }

        /// <summary>
        /// Adds a callback that runs when the promise settles, or at once if it has.
        /// </summary>
        protected void AddCallback(Action _Callback)
        {
            if (IsResolved)
            {
                Run(_Callback);
            }
            else
            {
                m_Callbacks.Add(_Callback);
            }
        }

        protected void SetSucceeded()
        {
            Settle(State.Succeeded, null);
        }

        protected void SetFailed(string _Reason)
        {
            Settle(State.Failed, _Reason);
        }

        protected void SetCancelled(string _Reason)
        {
            Settle(State.Cancelled, _Reason);
        }

        /// <summary>
        /// Only the first outcome counts; a later one is logged and ignored.
        /// </summary>
        private void Settle(State _State, string _Reason)
        {
            if (IsResolved)
            {
                Print.LogWarning(string.Format("Promise already {0}, {1} ignored", m_State, _State));
                return;
            }
            m_State = _State;
            m_Reason = _Reason;
            Action[] callbacks = m_Callbacks.ToArray();
            m_Callbacks.Clear();
            foreach (Action callback in callbacks)
            {
                Run(callback);
            }
        }

        private static void Run(Action _Callback)
        {
            try
            {
                _Callback();
            }
            catch (Exception e)
            {
                Print.LogException(e);
            }
        }
    }
}
