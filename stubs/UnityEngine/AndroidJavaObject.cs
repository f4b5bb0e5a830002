// Stand-in for UnityEngine.AndroidJavaObject: a Java object on a device that has only the stock parts
// the game relies on. com.unity3d.player.UnityPlayer.currentActivity gives an activity whose
// getSharedPreferences(name, mode) gives android.content.SharedPreferences, kept for real in
// persistentDataPath/shared_prefs/<name>.xml (getX/contains/edit, editor putX/remove/clear/commit/apply).
// The keyboard's visible screen rect (UIKeyboard.getStaticScreenRect, an android.graphics.Rect) is the
// whole screen; the game's own plugins are answered by AndroidDevice.
// Any other Java class or method answers as a device without that service would (null/false/0), and
// each such call is logged with Debug.Log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private const string UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
        private const string ACTIVITY = "com.unity3d.player.UnityPlayerActivity";
        private const string PREFERENCES = "android.app.SharedPreferencesImpl";
        private const string EDITOR = "android.app.SharedPreferencesImpl$EditorImpl";
        private const string KEYBOARD = "com.casino.utils.UIKeyboard";
        private const string RECT = "android.graphics.Rect";

        /// <summary>
        /// Loaded preference files by name: like Android, every getSharedPreferences of a name shares one.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, object>> s_Preferences = new Dictionary<string, Dictionary<string, object>>();

        private readonly string m_ClassName;
        private readonly object[] m_Args;
        private string m_PreferencesName;
        private Dictionary<string, object> m_PendingEdits;
        private bool m_PendingClear;

        /// <summary>
        /// An unknown class is only logged, and the object is still made. On a device, Unity's
        /// AndroidJavaObject throws AndroidJavaException when the Java class cannot be found.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Args = args ?? new object[0];
            if (!(this is AndroidJavaClass) && !AndroidDevice.HasClass(className))
            {
                Debug.Log(string.Format("AndroidJavaObject: new {0} with {1} argument(s); its methods are not available on this device", className, m_Args.Length));
            }
        }

        internal AndroidJavaObject(string _ClassName, string _PreferencesName)
        {
            m_ClassName = _ClassName;
            m_Args = new object[0];
            m_PreferencesName = _PreferencesName;
        }

        // Calls

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args, typeof(void));
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Cast<ReturnType>(Invoke(methodName, args, typeof(ReturnType)));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            object result;
            if (!AndroidDevice.Call(m_ClassName, methodName, args, true, out result))
            {
                Unavailable("static method " + methodName);
            }
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (m_ClassName == KEYBOARD && methodName == "getStaticScreenRect")
            {
                return Cast<ReturnType>(new AndroidJavaObject(RECT, (string)null));
            }
            object result;
            if (AndroidDevice.Call(m_ClassName, methodName, args, true, out result))
            {
                return Cast<ReturnType>(result);
            }
            Unavailable("static method " + methodName);
            return default(ReturnType);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            if (m_ClassName == RECT)
            {
                return Cast<FieldType>(fieldName == "right" ? Screen.width : fieldName == "bottom" ? Screen.height : 0);
            }
            Unavailable("field " + fieldName);
            return default(FieldType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (m_ClassName == UNITY_PLAYER && fieldName == "currentActivity")
            {
                return Cast<FieldType>(new AndroidJavaObject(ACTIVITY, (string)null));
            }
            Unavailable("static field " + fieldName);
            return default(FieldType);
        }

        public void Dispose()
        {
            // Releases only the reference: the Java object itself lives on while Java holds it.
            m_PendingEdits = null;
        }

        // The device

        private object Invoke(string _Method, object[] _Args, Type _ReturnType)
        {
            _Args = _Args ?? new object[0];
            switch (m_ClassName)
            {
            case ACTIVITY:
                if (_Method == "getSharedPreferences")
                {
                    // The mode argument (_Args[1]) is ignored: every file behaves as private and
                    // is shared by name through s_Preferences.
                    return new AndroidJavaObject(PREFERENCES, (string)_Args[0]);
                }
                if (_Method == "getApplicationContext")
                {
                    // Returns the same activity object. Android's getApplicationContext gives the
                    // Application, a different object, though here both reach the same preference
                    // files.
                    return this;
                }
                break;
            case PREFERENCES:
                return CallPreferences(_Method, _Args, _ReturnType);
            case EDITOR:
                return CallEditor(_Method, _Args);
            }
            object result;
            if (!AndroidDevice.Call(m_ClassName, _Method, _Args, false, out result))
            {
                // An unanswered call is logged and gives null, which becomes the default for
                // Call<T>. Unity instead throws AndroidJavaException for a method the Java class
                // lacks, and the static calls and fields above differ in the same way.
                Unavailable("method " + _Method);
            }
            return result;
        }

        /// <summary>
        /// android.content.SharedPreferences: a getter gives the default when the key is missing and
        /// fails (ClassCastException) when the key holds another type.
        /// </summary>
        private object CallPreferences(string _Method, object[] _Args, Type _ReturnType)
        {
            Dictionary<string, object> values = Load(m_PreferencesName);
            lock (values)
            {
                switch (_Method)
                {
                case "contains":
                    return values.ContainsKey((string)_Args[0]);
                case "edit":
                    AndroidJavaObject editor = new AndroidJavaObject(EDITOR, m_PreferencesName);
                    editor.m_PendingEdits = new Dictionary<string, object>();
                    return editor;
                case "getBoolean":
                case "getInt":
                case "getLong":
                case "getFloat":
                case "getString":
                    object value;
                    if (!values.TryGetValue((string)_Args[0], out value))
                    {
                        return _Args[1];
                    }
                    Type expected = JavaType(_Method.Substring(3));
                    if (value.GetType() != expected)
                    {
                        throw new InvalidCastException(string.Format("java.lang.ClassCastException: java.lang.{0} cannot be cast to java.lang.{1}", JavaName(value), _Method.Substring(3)));
                    }
                    return value;
                }
            }
            Unavailable("method " + _Method);
            return null;
        }

        /// <summary>
        /// SharedPreferences.Editor: changes wait in the editor until commit (written now, returns true)
        /// or apply.
        /// </summary>
        private object CallEditor(string _Method, object[] _Args)
        {
            switch (_Method)
            {
            case "putBoolean":
            case "putInt":
            case "putLong":
            case "putFloat":
            case "putString":
                m_PendingEdits[(string)_Args[0]] = Convert.ChangeType(_Args[1], JavaType(_Method.Substring(3)));
                return this;
            case "remove":
                m_PendingEdits[(string)_Args[0]] = null;
                return this;
            case "clear":
                m_PendingClear = true;
                return this;
            case "commit":
            case "apply":
                Dictionary<string, object> values = Load(m_PreferencesName);
                lock (values)
                {
                    if (m_PendingClear)
                    {
                        values.Clear();
                    }
                    foreach (KeyValuePair<string, object> edit in m_PendingEdits)
                    {
                        if (edit.Value == null)
                        {
                            values.Remove(edit.Key);
                        }
                        else
                        {
                            values[edit.Key] = edit.Value;
                        }
                    }
                    m_PendingEdits.Clear();
                    m_PendingClear = false;
                    PlayerPrefs.Write(PreferencesPath(m_PreferencesName), values);
                }
                return _Method == "commit" ? (object)true : null;
            }
            Unavailable("method " + _Method);
            return null;
        }

        private static Dictionary<string, object> Load(string _Name)
        {
            lock (s_Preferences)
            {
                Dictionary<string, object> values;
                if (!s_Preferences.TryGetValue(_Name, out values))
                {
                    values = PlayerPrefs.Read(PreferencesPath(_Name));
                    s_Preferences[_Name] = values;
                }
                return values;
            }
        }

        private static string PreferencesPath(string _Name)
        {
            return Path.Combine(Application.persistentDataPath, "shared_prefs", _Name + ".xml");
        }

        private static Type JavaType(string _Name)
        {
            switch (_Name)
            {
            case "Boolean":
                return typeof(bool);
            case "Int":
                return typeof(int);
            case "Long":
                return typeof(long);
            case "Float":
                return typeof(float);
            default:
                return typeof(string);
            }
        }

        private static string JavaName(object _Value)
        {
            return _Value is bool ? "Boolean" : _Value is int ? "Integer" : _Value is long ? "Long" : _Value is float ? "Float" : "String";
        }

        private static T Cast<T>(object _Value)
        {
            return _Value == null ? default(T) : (T)_Value;
        }

        private void Unavailable(string _What)
        {
            Debug.Log(string.Format("AndroidJavaObject: {0}.{1} is not available on this device", m_ClassName, _What));
        }
    }
}
