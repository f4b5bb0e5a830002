// Stand-in for UnityEngine.Input: no touches, keys or mouse buttons unless fed. The feed (SetMouse,
// SetTouches, PressKey) is called between frames and describes what the next frame sees.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input as the frame sees it. Answers "nothing pressed, no touches" until a caller feeds it with
    /// SetMouse / SetTouches / PressKey between frames; a change is "Down"/"Up" in the next frame only.
    /// </summary>
    public static class Input
    {
        private static Vector3 m_MousePosition;
        private static bool m_LeftButton;
        private static int m_LeftButtonChangeFrame = -1;
        private static Touch[] m_Touches = new Touch[0];
        private static readonly HashSet<KeyCode> m_KeysDown = new HashSet<KeyCode>();
        private static int m_KeysDownFrame = -1;

        /// <summary>The pointer position in screen pixels (origin bottom-left).</summary>
        public static Vector3 mousePosition { get { return m_MousePosition; } }

        public static int touchCount { get { return m_Touches.Length; } }

        public static Touch GetTouch(int _Index)
        {
            return m_Touches[_Index];
        }

        /// <summary>True while the button is held (only the left button, 0, is ever fed).</summary>
        public static bool GetMouseButton(int _Button)
        {
            return _Button == 0 && m_LeftButton;
        }

        /// <summary>True in the frame the button went down.</summary>
        public static bool GetMouseButtonDown(int _Button)
        {
            return _Button == 0 && m_LeftButton && m_LeftButtonChangeFrame == Time.frameCount;
        }

        /// <summary>True in the frame the button was released.</summary>
        public static bool GetMouseButtonUp(int _Button)
        {
            return _Button == 0 && !m_LeftButton && m_LeftButtonChangeFrame == Time.frameCount;
        }

        /// <summary>True in the frame the key was pressed.</summary>
        public static bool GetKeyDown(KeyCode _Key)
        {
            return m_KeysDownFrame == Time.frameCount && m_KeysDown.Contains(_Key);
        }

        /// <summary>Input feed: the pointer position (pixels) and whether the left button is held.</summary>
        public static void SetMouse(Vector3 _Position, bool _LeftButton)
        {
            m_MousePosition = _Position;
            if (_LeftButton != m_LeftButton)
            {
                m_LeftButton = _LeftButton;
                m_LeftButtonChangeFrame = Time.frameCount + 1;
            }
        }

        /// <summary>Input feed: the fingers on the screen from the next frame on (none to lift them all).</summary>
        public static void SetTouches(params Touch[] _Touches)
        {
            m_Touches = (Touch[])_Touches.Clone();
        }

        /// <summary>Input feed: a key pressed in the next frame (the Android back button is Escape).</summary>
        public static void PressKey(KeyCode _Key)
        {
            if (m_KeysDownFrame != Time.frameCount + 1)
            {
                m_KeysDown.Clear();
                m_KeysDownFrame = Time.frameCount + 1;
            }
            m_KeysDown.Add(_Key);
        }
    }
}
