using UnityEngine;

/// <summary>
/// A busy indicator: a spinning wheel in the middle of the rect with an optional line of text
/// under it. The wheel turns at a steady rate while the loader is active.
/// </summary>
public class UILoader : UINode
{
    private const float WHEEL_SIZE = 64f;
    private const float TEXT_HEIGHT = 40f;
    private const float DEGREES_PER_SECOND = 360f;

    private UINode m_Pivot = null;
    private UILabel m_Label = null;

    public static UILoader Create(UINode _Parent, string _ID, Rect _Rect, string _Text = null, UIStyle _WheelStyle = null, UIStyle _TextStyle = null)
    {
        UILoader loader = UITools.CreateObject<UILoader>(_Parent, _ID);
        loader.Create(_Rect, _Text, _WheelStyle ?? UIRender.GetStyle("loader"), _TextStyle ?? UIRender.GetStyle("loader_text"));
        return loader;
    }

    /// <summary>
    /// The text under the wheel; an empty text leaves the wheel alone in the middle.
    /// </summary>
    public string Text
    {
        get { return m_Label.Text; }
        set
        {
            m_Label.Text = value;
            Layout();
        }
    }

    private void Create(Rect _Rect, string _Text, UIStyle _WheelStyle, UIStyle _TextStyle)
    {
        base.Create(_Rect);
        m_Pivot = UINode.Create(this, "pivot", new Rect(0f, 0f, WHEEL_SIZE, WHEEL_SIZE), true);
        UIImage.Create(m_Pivot, "wheel", m_Pivot.RectInLCS, _WheelStyle);
        m_Label = UILabel.Create(this, "text", new Rect(0f, 0f, RectInLCS.width, TEXT_HEIGHT), _Text ?? string.Empty, _TextStyle);
        Layout();
    }

    /// <summary>
    /// The wheel (shrunk to fit the rect) and the text are centred as one block.
    /// </summary>
    private void Layout()
    {
        if (m_Pivot.IsNULL() || m_Label.IsNULL())
            return;
        Rect rect = RectInLCS;
        float size = Mathf.Min(WHEEL_SIZE, Mathf.Min(rect.width, rect.height));
        float textHeight = string.IsNullOrEmpty(m_Label.Text) ? 0f : TEXT_HEIGHT;
        float top = rect.y + (rect.height - size - textHeight) * 0.5f;

        m_Pivot.Offset = new Vector2(rect.x + rect.width * 0.5f, top + size * 0.5f);
        float scale = size / WHEEL_SIZE;
        m_Pivot.transform.localScale = new Vector3(scale, scale, 1f);
        m_Label.Rect = new Rect(rect.x, top + size, rect.width, TEXT_HEIGHT);
        m_Label.gameObject.SetActive(textHeight > 0f);
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);
        Layout();
    }

    private void Update()
    {
        if (m_Pivot.IsNotNULL())
            m_Pivot.transform.localRotation = Quaternion.Euler(0f, 0f, -DEGREES_PER_SECOND * Time.time);
    }
}
