using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's catalogue of gifts and property, as the login reply gives it, and the items this
/// player bought lately.
/// </summary>
public class ShopManager : MonoBehaviour
{
    private static ShopManager m_Instance;

    private ShopClass[] m_Classes = new ShopClass[0];
    private readonly Dictionary<string, ShopItem> m_ItemsByTypeID = new Dictionary<string, ShopItem>();
    private readonly List<string> m_Popular = new List<string>();

    /// <summary>
    /// Created on first use on an object of its own that lives across scenes.
    /// </summary>
    public static ShopManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = PluginUtility.CreateSinglton<ShopManager>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The part of an item's cost paid back when property is sold.
    /// </summary>
    public float SellCoeff { get; private set; }

    public ShopClass[] Classes
    {
        get { return m_Classes; }
    }

    /// <summary>
    /// Type IDs of the items bought lately, the latest first.
    /// </summary>
    public List<string> Popular
    {
        get { return m_Popular; }
    }

    /// <summary>
    /// Replaces the catalogue with the one of a new login.
    /// </summary>
    public void Init(ShopClass[] _Classes, float _SellCoeff)
    {
        m_Classes = _Classes ?? new ShopClass[0];
        SellCoeff = _SellCoeff;
        m_ItemsByTypeID.Clear();
        foreach (ShopClass shopClass in m_Classes)
        {
            foreach (ShopItem item in shopClass.Items)
                m_ItemsByTypeID[item.TypeID] = item;
        }
    }

    /// <summary>
    /// The item of a type, or null when the catalogue has none (or is not loaded yet).
    /// </summary>
    public ShopItem GetItemByTypeID(string _TypeID)
    {
        ShopItem item;
        return _TypeID != null && m_ItemsByTypeID.TryGetValue(_TypeID, out item) ? item : null;
    }

    public void AddToPopular(string _TypeID)
    {
        m_Popular.Remove(_TypeID);
        m_Popular.Insert(0, _TypeID);
    }

    void Awake()
    {
        m_Instance = this;
    }
}
