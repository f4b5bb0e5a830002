/*
 * Hands out UINode instances by cloning a hidden template made for each cached type, and creates
 * any other type directly. Awake fills a static type-to-template table and OnDestroy empties it,
 * so templates are used only while a UIPool component is alive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPool : MonoBehaviour
{
    private class PoolData
    {
        private Type        m_Type      = null;
        private GameObject  m_Reference = null;

        public PoolData(Type _Type)
        {
            m_Type = _Type;
            // The template stays inactive, so each clone starts inactive until CreateObject
            // switches it on.
            m_Reference = UITools.CreateObject(m_Type).gameObject;
            m_Reference.SetActive(false);
        }

        public UINode CreateObject()
        {
            GameObject NewObject = Instantiate(m_Reference);
            UINode Result = NewObject.GetComponent<UINode>();
            Result.gameObject.SetActive(true);
            return Result;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PoolType : System.Attribute
    {
        public PoolType()
        {
        }

        /// <summary>
        /// Returns the first PoolType declared on the type itself, ignoring inherited ones, or
        /// null.
        /// </summary>
        public static PoolType Get(Type _Type)
        {
            var attributes = _Type.GetCustomAttributes(typeof(PoolType), false);
            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0] as PoolType;
            }
            return null;
        }
    }

    private static Dictionary<Type, PoolData> m_Pool = new Dictionary<Type, PoolData>();

    private void Awake()
    {
        foreach (var Type in UIPoolPrebuild.CachedTypes)
        {
            // Dictionary.Add throws on a key that is already present, so the cached types must be
            // distinct and the table empty when Awake runs.
            m_Pool.Add(Type, new PoolData(Type));
        }
    }

    private void DoDestroy()
    {
        m_Pool.Clear();
    }

    private void OnDestroy()
    {
        DoDestroy();
    }

    public static T CreateObject<T>() where T : UINode
    {
        PoolData Pool;
        // The second if is the body of the first: a template is used only when the game is not
        // closing and T has one.
        if (!GameManager.IsClosing)
        if (m_Pool.TryGetValue(typeof(T), out Pool))
        {
            return Pool.CreateObject() as T;
        }

        return UITools.CreateObject<T>();
    }
}
