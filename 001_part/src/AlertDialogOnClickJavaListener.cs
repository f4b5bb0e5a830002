using UnityEngine;
using System;

//=====================================================Android
/// <summary>
/// 原生对话框按键监听器。
/// </summary>
public class AlertDialogOnClickJavaListener : AndroidJavaProxy
{
    // 私有变量
    private Action m_Action;

    // 构造 & 析构
    /// <summary>
    /// 原生对话框按键监听器新实例的初始化。
    /// </summary>
    /// <param name="_Action">执行的操作。</param>
    public AlertDialogOnClickJavaListener(Action _Action) : base("android.content.DialogInterface$OnClickListener")
    {
        this.m_Action = _Action;
    }

    // 私有方法
    /// <summary>
    /// 按键点击后的操作。
    /// </summary>
    /// <param name="_Dialog">当前点击的对话框。</param>
    /// <param name="_Which">点击了哪个按键。</param>
    private void onClick(AndroidJavaObject _Dialog, int _Which)
    {
        // Unity's proxy calls this by the Java method name, so "onClick" and its two parameters
        // must stay as they are. With a null action, the tap does nothing.
        if (this.m_Action != null)
        {
            this.m_Action();
        }
    }
};
