/*
 * Declares the chaining layer of the promise types: Promise<TSuccess> adds two Then methods that
 * build a new Deferred and forward this promise's failure and cancellation to it. The first Then
 * hands the success value and that new Deferred to a resolver, which settles it. The second
 * flattens a promise-returning factory, passing the inner promise's outcome through. Exceptions
 * thrown by the resolver or factory are logged and turned into a failure of the returned Deferred.
 * A non-generic Deferred is simply Deferred<object>.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Promises
{
    public abstract class PromiseString : Promise
    {
        protected PromiseString()
        {
        }
    }

    public abstract class Promise<TSuccess> : Promise
    {
        public Deferred Then(Action<TSuccess, Deferred> _Resolver)
        {
            // A NEW PROMISE
            Deferred thenPromise = new Deferred();

            // Failure and cancellation skip the resolver and pass their argument straight to the
            // returned Deferred.
            OnFail(s => { thenPromise.Fail(s); });
            OnCancel(s => { thenPromise.Cancel(s); });

            OnSuccess(s =>
            {
                // нельзя реджектить или резолвить внутри _Resolver, потому что он будет отловлен в try(Invoke), 
                // и promise в try будет заблокирован как IsResolved
                try
                {
                    // The resolver must itself call Success, Fail or Cancel on thenPromise; if it
                    // returns without doing so, the returned Deferred stays pending.
                    _Resolver(s, thenPromise);
                }
                catch (Exception e)
                {
                    Print.Log(e.ToString());
                    if (e.Message is string)
                        thenPromise.Fail(e.Message);
                    else
                        thenPromise.Fail();
                }
            });

            return thenPromise;
        }

        /// <summary>
        /// Unlike the other Then, the caller does not settle the result by hand: the result follows
        /// whatever promise the factory returns.
        /// </summary>
        public Deferred<TSuccess2> Then<TSuccess2>(Func<TSuccess, Promise<TSuccess2>> _ThenPromiseFactory)
        {
            Deferred<TSuccess2> sumPromise = new Deferred<TSuccess2>();

            OnFail(s => { sumPromise.Fail(s); });
            OnCancel(s => { sumPromise.Cancel(s); });

            OnSuccess(s =>
            {
                try
                {
                    Promise<TSuccess2> subPromise = _ThenPromiseFactory(s);

                    subPromise.OnFail(s2 => { sumPromise.Fail(s2); });
                    subPromise.OnCancel(s2 => { sumPromise.Cancel(s2); });
                    // The inner success value goes straight to the outer Deferred, so the chain
                    // yields the second promise's result, not this one's.
                    subPromise.OnSuccess(sumPromise.Success);
                }
                catch (Exception e)
                {
                    Print.Log(e.ToString());
                    if (e.Message is string)
                        sumPromise.Fail(e.Message);
                    else
                        sumPromise.Fail();
                }
            });

            return sumPromise;
        }

        public abstract Promise<TSuccess> OnSuccess(Action<TSuccess> _Callback);

        /// <summary>
        /// Позволяет колбечить сразу несколько методов, передать серию колбеков.
        /// </summary>
        public abstract Promise<TSuccess> OnSuccess(IEnumerable<Action<TSuccess>> _Callbacks);

        public abstract Promise<TSuccess> OnResolved(IEnumerable<Action> _Callbacks);
    }

    public class Deferred : Deferred<object>
    {
    }
}
