using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Android runtime permissions. Permissions the activity already holds pass at once; the others
/// are asked of the user through the activity's requestPermissions, and the Java side answers by
/// sending OnRequestPermissionsResult (the refused permissions, comma separated) to the object
/// named AndroidPermissionManager.
/// </summary>
public class AndroidPermissionManager : MonoBehaviour
{
    /// <summary>
    /// PackageManager.PERMISSION_GRANTED.
    /// </summary>
    private const int PERMISSION_GRANTED = 0;
    private const int REQUEST_CODE = 1;

    private static AndroidPermissionManager m_Instance;
    private Action<string[]> m_Pending;

    public static AndroidPermissionManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = PluginUtility.CreateSinglton<AndroidPermissionManager>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Makes sure the app holds _Permissions; _Done gets the ones refused (empty when all are
    /// granted).
    /// </summary>
    public void RequestPermissions(string[] _Permissions, Action<string[]> _Done)
    {
        AndroidJavaObject activity = HWUtils.CurrentActivity;
        string[] missing = _Permissions.Where(_Permission => activity.Call<int>("checkSelfPermission", _Permission) != PERMISSION_GRANTED).ToArray();
        if (missing.Length == 0)
        {
            _Done(missing);
            return;
        }
        m_Pending = _Done;
        activity.Call("requestPermissions", missing, REQUEST_CODE);
    }

    /// <summary>
    /// Called from Java with the refused permissions, comma separated.
    /// </summary>
    private void OnRequestPermissionsResult(string _Refused)
    {
        Action<string[]> done = m_Pending;
        m_Pending = null;
        if (done != null)
        {
            done(_Refused.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
