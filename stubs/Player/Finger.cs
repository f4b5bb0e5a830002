// Stand-in for the player's finger: does, one after another, the steps named on the command line
// (Player [--tap ID | --tap2 ID | --type TEXT | --key NAME]...), as a person would: taps a UI node (ID,
// or PARENT/ID) once it is on screen, at the middle of its rect, through the engine's input (down for two
// frames, then up; --tap2 with two fingers side by side; the log names a tapped button's text); types
// TEXT on the soft keyboard once it shows (in place of the field's text) and presses its Done; presses a
// key (a KeyCode name; Escape is Android's back button) a moment after the step before.
using System.Collections.Generic;
using UnityEngine;

public class Finger : MonoBehaviour
{
    /// <summary>
    /// Seconds a node must stay on screen before it is tapped, so that its screen has settled.
    /// </summary>
    private const float SETTLE_TIME = 1f;

    /// <summary>
    /// The steps: a node name to tap, or "--tap2 NAME", "--type TEXT" or "--key NAME".
    /// </summary>
    public static readonly Queue<string> Taps = new Queue<string>();

    private float m_SeenSince = -1f;
    private int m_DownFrames;

    private void Update()
    {
        if (m_DownFrames > 0)
        {
            if (++m_DownFrames > 2)
            {
                Input.SetMouse(Input.mousePosition, false);
                Input.SetTouches();
                m_DownFrames = 0;
                m_SeenSince = -1f;
            }
            return;
        }
        if (Taps.Count == 0)
        {
            return;
        }
        string step = Taps.Peek();
        bool typing = step.StartsWith("--type ");
        bool twoFingers = step.StartsWith("--tap2 ");
        UINode node = twoFingers ? FindNode(step.Substring(7)) : step.StartsWith("--") ? null : FindNode(step);
        bool ready = step.StartsWith("--") && !twoFingers ? !typing || AndroidDevice.KeyboardVisible : node != null;
        if (!ready)
        {
            m_SeenSince = -1f;
            return;
        }
        if (m_SeenSince < 0f)
        {
            m_SeenSince = Time.time;
        }
        if (Time.time - m_SeenSince < SETTLE_TIME)
        {
            return;
        }
        if (node == null)
        {
            Taps.Dequeue();
            m_SeenSince = -1f;
            Debug.Log("Finger: " + step);
            if (typing)
                AndroidDevice.TypeOnKeyboard(step.Substring(7));
            else
                Input.PressKey((KeyCode)System.Enum.Parse(typeof(KeyCode), step.Substring(6)));
            return;
        }
        Rect rect = node.RectInWCS;
        Vector3 point = UICamera.instance.GetComponent<Camera>().WorldToScreenPoint(new Vector3(rect.center.x, rect.center.y, 0f));
        string text = node is UIButton ? ((UIButton)node).Text : null;
        Debug.Log(string.Format("Finger: tap {0} at {1}{2}", Taps.Dequeue(), point, string.IsNullOrEmpty(text) ? string.Empty : " \"" + text + "\""));
        if (twoFingers)
            Input.SetTouches(new Touch { position = new Vector2(point.x - 20f, point.y) }, new Touch { position = new Vector2(point.x + 20f, point.y) });
        else
            Input.SetMouse(point, true);
        m_DownFrames = 1;
    }

    /// <summary>
    /// The node named _Path's last part ("a/b/name": inside nodes named b, then a, at any depth).
    /// </summary>
    private static UINode FindNode(string _Path)
    {
        string[] names = _Path.Split('/');
        foreach (UINode node in Object.FindObjectsOfType<UINode>())
        {
            if (node.name != names[names.Length - 1])
            {
                continue;
            }
            int i = names.Length - 2;
            for (Transform parent = node.transform.parent; parent != null && i >= 0; parent = parent.parent)
            {
                i -= parent.name == names[i] ? 1 : 0;
            }
            if (i < 0)
            {
                return node;
            }
        }
        return null;
    }
}
