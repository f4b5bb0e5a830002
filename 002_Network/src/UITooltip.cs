using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A hint bubble pointing at a spot: a framed box with a title and content, placed beside the
/// pointer on the side its type names. Disappear fades it out and removes it.
/// </summary>
public class UITooltip : UINode
{
    /// <summary>
    /// The side of the pointer the bubble opens to.
    /// </summary>
    public enum TooltipType
    {
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Builds the tooltip content at the given width under the parent and returns it; the bubble
    /// takes the content's height.
    /// </summary>
    public delegate UINode ContentMethod(UINode _Parent, float _Width);

    private const float WIDTH = 320f;
    private const float PADDING = 16f;
    private const float TITLE_HEIGHT = 36f;
    private const float ARROW_GAP = 12f;
    private const float FADE_TIME = 0.3f;

    private bool m_Disappearing = false;

    /// <summary>
    /// Content made of one text block.
    /// </summary>
    public static ContentMethod Text(string _Text)
    {
        return (_Parent, _Width) => UITextPage.CreateText(_Parent, new Rect(0f, 0f, _Width, TITLE_HEIGHT), _Text, UIRender.GetStyle("tooltip_text"));
    }

    public static UITooltip Create(UINode _Parent, string _ID, Vector2 _Pointer, string _Title, TooltipType _Type, ContentMethod _Content)
    {
        UITooltip tooltip = UITools.CreateObject<UITooltip>(_Parent, _ID);
        tooltip.Create(_Pointer, _Title, _Type, _Content);
        return tooltip;
    }

    /// <summary>
    /// Fades out, then removes itself; a second call while fading does nothing.
    /// </summary>
    public void Disappear()
    {
        if (m_Disappearing)
            return;
        m_Disappearing = true;
        StartCoroutine(FadeOut());
    }

    private void Create(Vector2 _Pointer, string _Title, TooltipType _Type, ContentMethod _Content)
    {
        float inner = WIDTH - 2f * PADDING;
        UINode body = UINode.Create(this, "body", new Rect(PADDING, PADDING, inner, 0f));
        float top = 0f;
        if (!string.IsNullOrEmpty(_Title))
        {
            UILabel.Create(body, "title", new Rect(0f, 0f, inner, TITLE_HEIGHT), _Title, UIRender.GetStyle("tooltip_title"));
            top = TITLE_HEIGHT;
        }
        if (_Content != null)
        {
            UINode content = _Content(body, inner);
            content.Rect = new Rect(0f, top, content.RectInLCS.width, content.RectInLCS.height);
            top += content.RectInLCS.height;
        }
        body.RectInLCS = new Rect(0f, 0f, inner, top);

        float height = top + 2f * PADDING;
        float x = _Type == TooltipType.RIGHT ? _Pointer.x + ARROW_GAP : _Pointer.x - ARROW_GAP - WIDTH;
        Create(new Rect(x, _Pointer.y - height * 0.5f, WIDTH, height));

        UIImage frame = UIImage.Create(this, "frame", RectInLCS, UIRender.GetStyle("tooltip_frame"));
        // The frame goes under the text.
        frame.Order = -1;
    }

    private IEnumerator FadeOut()
    {
        float start = Alpha;
        float time = 0f;
        while (time < FADE_TIME)
        {
            time += Time.deltaTime;
            Alpha = start * (1f - Mathf.Clamp01(time / FADE_TIME));
            yield return null;
        }
        Remove();
    }
}
