/*
 * Cancels a pending Deferred once a time limit passes, unless it has already resolved by then; the
 * wait runs as a coroutine on this component.
 */
using System.Collections;
using UnityEngine;
using Promises;

public class PromiseTimer : MonoBehaviour
{   
    /// <summary>
    /// In case of overdue deferred object cancels it
    /// </summary>
    public void CancelInTime<TSuccess>(Deferred<TSuccess> _Deferred, float _Time)
    {
        // The coroutine lives on this MonoBehaviour, so disabling or destroying its GameObject
        // stops the wait and the timeout cancellation never happens.
        StartCoroutine(DoCancelInTime(_Deferred, _Time));
    }

    IEnumerator DoCancelInTime<TSuccess>(Deferred<TSuccess> _Deferred, float _Time)
    {
        // WaitForSeconds counts scaled game time, so changing Time.timeScale stretches or shortens
        // the timeout.
        yield return new WaitForSeconds(_Time);
        if (!_Deferred.IsResolved)
        {
            Print.Log("Cancelling promise by timeout " + _Deferred);
            _Deferred.Cancel();
        }
    }    
}
