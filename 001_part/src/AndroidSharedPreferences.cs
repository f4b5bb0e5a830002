using UnityEngine;

//=====================================================Android
/// <summary>
/// 安卓共享数据编辑器。
/// </summary>
public class AndroidSharedPreferences
{
    // 构造 & 析构
    /// <summary>
    /// 获取指定名字的数据集合。
    /// </summary>
    /// <param name="_Name">数据集合名字。</param>
    public AndroidSharedPreferences(string _Name)
    {
        // Every method below calls into m_Prefs, so this must give a non-null object for the name.
        this.m_Prefs = HWUtils.GetSharedPreferences(_Name);
    }

    // 公有方法
    /// <summary>
    /// 获取指定的 Boolean 值。
    /// </summary>
    /// <param name="_Key">指定的 Key。</param> 
    /// <param name="_DefaultValue">默认值。</param> 
    /// <returns>对应 Key 的 Boolean 值。</returns>
    public bool GetBoolean(string _Key, bool _DefaultValue)
    {
        // The default comes back only when the key is absent. If the key holds a value of another
        // type, the Java getter throws, and that surfaces here as an exception.
        return this.m_Prefs.Call<bool>("getBoolean", _Key, _DefaultValue);
    }

    /// <summary>
    /// 获取指定的 Int 值。
    /// </summary>
    /// <param name="_Key">指定的 Key。</param>
    /// <param name="_DefaultValue">默认值。</param>
    /// <returns>对应 Key 的 Int 值。</returns>
    public int GetInt(string _Key, int _DefaultValue)
    {
        return this.m_Prefs.Call<int>("getInt", _Key, _DefaultValue);
    }

    /// <summary>
    /// 获取指定的 Float 值。
    /// </summary>
    /// <param name="_Key">指定的 Key。</param>
    /// <param name="_DefaultValue">默认值。</param>
    /// <returns>对应 Key 的 Float 值。</returns>
    public float GetFloat(string _Key, float _DefaultValue)
    {
        return this.m_Prefs.Call<float>("getFloat", _Key, _DefaultValue);
    }

    /// <summary>
    /// 获取指定的 String 值。
    /// </summary>
    /// <param name="_Key">指定的 Key。</param>
    /// <param name="_DefaultValue">默认值。</param>
    /// <returns>对应 Key 的 String 值。</returns>
    public string GetString(string _Key, string _DefaultValue)
    {
        return this.m_Prefs.Call<string>("getString", _Key, _DefaultValue);
    }

    /// <summary>
    /// 获取指定的 Long 值。
    /// </summary>
    /// <param name="_Key">指定的 Key。</param>
    /// <param name="_DefaultValue">默认值。</param>
    /// <returns>对应 Key 的 Long 值。</returns>
    public long GetLong(string _Key, long _DefaultValue)
    {
        return this.m_Prefs.Call<long>("getLong", _Key, _DefaultValue);
    }

    /// <summary>
    /// 判断是否包含指定的 Key。
    /// </summary>
    /// <param name="_Key">指定的 Key。</param>
    /// <returns>是否包含指定的 Key。</returns>
    public bool ContainsKey(string _Key)
    {
        // This tells a stored value that equals the default apart from a missing key, which the
        // getters cannot do.
        return this.m_Prefs.Call<bool>("contains", _Key);
    }

    /// <summary>
    /// 解除指定的 Key。
    /// </summary>
    /// <param name="_Key">指定的 Key。</param>
    public void RemoveKey(string _Key)
    {
        // Each edit call makes a new editor, so remove and commit must run on that same object.
        // commit writes before returning, and its success flag is dropped.
        this.m_Prefs.Call<AndroidJavaObject>("edit").Call<AndroidJavaObject>("remove", _Key).Call<bool>("commit");
    }

    // 私有变量
    private AndroidJavaObject m_Prefs;
}
