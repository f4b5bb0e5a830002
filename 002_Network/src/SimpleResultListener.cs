/*
 * Connects a Java callback interface to a string Deferred: SimpleResultListener is an
 * AndroidJavaProxy whose methods Java code calls by name. Each callback passes its Deferred to
 * ListenerBehaviour. That component starts a coroutine which settles the Deferred one frame later,
 * not inside the Java call. ListenerBehaviour is created on first use as a hidden singleton
 * GameObject.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections;
using Promises;

public class SimpleResultListener : AndroidJavaProxy {

    private Deferred<string> m_Deferred;

    public SimpleResultListener(Deferred<string> _Deferred)
        : base("com.casino.utils.ISimpleResultListener") {
            m_Deferred = _Deferred;
    }

    void onSuccess(string _Token) {
        ListenerBehaviour.Instance.Success(m_Deferred, _Token);
    }

    void onError(string _Error) {
        ListenerBehaviour.Instance.Fail(m_Deferred, _Error);
    }

    void onCancel() {
        // A cancel from Java goes through Success with a fixed message, so subscribers see a
        // success result, not a cancellation.
        ListenerBehaviour.Instance.Success(m_Deferred, "User cancelled login");
    }
}

public class ListenerBehaviour : MonoBehaviour {
    private static ListenerBehaviour m_Instance;
   
    public static ListenerBehaviour Instance {
        get {
            // Unity's overloaded null check is also true after the GameObject has been destroyed,
            // so a fresh instance is created in that case too.
            if (m_Instance == null)
            {
                GameObject obj = new GameObject("ListenerBehaviour");
                m_Instance = obj.AddComponent<ListenerBehaviour>();
            }
            return m_Instance;
        }
    }

    IEnumerator SuccessCoroutine(Deferred<string> _Promise, string _Text)
    {
        // Yielding null postpones settling the promise to the next frame, so its callbacks run in
        // Unity's update loop.
        yield return null;
        _Promise.Success(_Text);
    }

    IEnumerator FailCoroutine(Deferred<string> _Promise, string _Text) {
        yield return null;
        _Promise.Fail(_Text);
    }

    IEnumerator CancelCoroutine(Deferred<string> _Promise, string _Text) {
        yield return null;
        _Promise.Cancel(_Text);
    }

    public void Success(Deferred<string> _Promise, string _Text) {
        StartCoroutine(SuccessCoroutine(_Promise, _Text));
    }

    public void Fail(Deferred<string> _Promise, string _Text) {
        StartCoroutine(FailCoroutine(_Promise, _Text));           
    }

    public void Cancel(Deferred<string> _Promise, string _Text) {
        StartCoroutine(CancelCoroutine(_Promise, _Text));
    }
}
