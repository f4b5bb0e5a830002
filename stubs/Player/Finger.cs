// Stand-in for the player's finger: taps, one after another, the UI nodes named on the command line
// (Player --tap ID [--tap ID]...), each once it is on screen, at the middle of its rect, through the
// engine's input (down for two frames, then up), as a person would.
using System.Collections.Generic;
using UnityEngine;

public class Finger : MonoBehaviour
{
    /// <summary>
    /// Seconds a node must stay on screen before it is tapped, so that its screen has settled.
    /// </summary>
    private const float SETTLE_TIME = 1f;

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
                m_DownFrames = 0;
                m_SeenSince = -1f;
            }
            return;
        }
        if (Taps.Count == 0)
        {
            return;
        }
        UINode node = FindNode(Taps.Peek());
        if (node == null)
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
        Rect rect = node.RectInWCS;
        Vector3 point = UICamera.instance.GetComponent<Camera>().WorldToScreenPoint(new Vector3(rect.center.x, rect.center.y, 0f));
        Debug.Log(string.Format("Finger: tap {0} at {1}", Taps.Dequeue(), point));
        Input.SetMouse(point, true);
        m_DownFrames = 1;
    }

    /// <summary>
    /// The first node named _Name; "parent/name" takes one with an ancestor of that name.
    /// </summary>
    private static UINode FindNode(string _Name)
    {
        string name = _Name.Substring(_Name.IndexOf('/') + 1);
        string parent = _Name.Length > name.Length ? _Name.Substring(0, _Name.Length - name.Length - 1) : null;
        foreach (UINode node in Object.FindObjectsOfType<UINode>())
        {
            Transform above = node.transform.parent;
            while (parent != null && above != null && above.name != parent)
            {
                above = above.parent;
            }
            if (node.name == name && (parent == null || above != null))
            {
                return node;
            }
        }
        return null;
    }
}
