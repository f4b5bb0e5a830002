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
    /// The first node named _Name; "PARENT/ID" takes the first node ID with an ancestor PARENT.
    /// </summary>
    private static UINode FindNode(string _Name)
    {
        int slash = _Name.IndexOf('/');
        string name = _Name.Substring(slash + 1);
        foreach (UINode node in Object.FindObjectsOfType<UINode>())
        {
            if (node.name != name)
            {
                continue;
            }
            Transform above = slash < 0 ? node.transform : node.transform.parent;
            while (slash >= 0 && above != null && above.name != _Name.Substring(0, slash))
            {
                above = above.parent;
            }
            if (above != null)
            {
                return node;
            }
        }
        return null;
    }
}
