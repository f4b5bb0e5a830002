/*
 * Tracks a list of observable UI nodes for a holder component and tells each one when the holder
 * is destroyed. The static Create builds a node, registers it with its holder and hooks the node's
 * removal event so the node unregisters itself. Observe keeps the list free of duplicates and
 * nulls. OnDestroy empties the list front to back, unless the game is closing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class UINodeObserver : MonoBehaviour
{
    //--------------------------------------------------------------------------
    private List<INodeObservable> m_Observers = new List<INodeObservable>();
    //--------------------------------------------------------------------------
    public static T Create<T>(UINodeObserver _Holder, string _ID) where T : UINode
    {
        // A null holder falls back to the account's dialog holder, which then both parents and
        // observes the new node.
        if (_Holder == null)
            _Holder = Account.instance.DialogHolder;

        // A null or empty ID becomes "UNKNOWN", so every created object gets a name.
        T node = Utility.CreateObject<T>(GetParent(_Holder), string.IsNullOrEmpty(_ID) ? "UNKNOWN" : _ID);
        if (_Holder != null)
        {
            _Holder.Observe(node);
            // The lambda captures the holder, and Unity's overloaded null check skips
            // unregistering once that holder has been destroyed.
            node.OnRemove += (_n) => 
            {
                if (_Holder != null)
                    _Holder.Unobserve(node);
            };
        }
        return node;
    }
    //--------------------------------------------------------------------------
    public void Observe(INodeObservable _Node)
    {
        if (_Node != null && !m_Observers.Contains(_Node))
        {
            m_Observers.Add(_Node);
        }
    }
    //--------------------------------------------------------------------------
    public void Unobserve(INodeObservable _Node)
    {
        m_Observers.Remove(_Node);
    }
    //--------------------------------------------------------------------------
    protected virtual void OnDestroy()
    {
        if (GameManager.IsClosing)
            return;

        // Each pass takes the first entry and then removes it, so the loop ends even when an entry
        // is null.
        while (m_Observers.Count > 0)
        {
            var observer = m_Observers[0];

            if (observer != null)
                observer.OnDestroyObserver();

            Unobserve(observer);
        }
    }
    //--------------------------------------------------------------------------
    private static Transform GetParent(UINodeObserver _Observer)
    {
        if (_Observer == null)
            return null;

        // If the holder is itself a UINode, the new node is placed under the dialog holder rather
        // than inside the holder's own transform.
        return _Observer is UINode ? Account.instance.DialogHolder.transform : _Observer.transform;
    }
    //--------------------------------------------------------------------------
}
