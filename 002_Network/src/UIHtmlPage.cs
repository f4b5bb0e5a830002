/*
 * Downloads an HTML page over HTTP and builds it into UI nodes, showing a loader until parsing
 * ends or an error message if the request or the parse fails. Create starts the LoadContent
 * coroutine, and DoEnable starts it again when no load has succeeded yet, since m_IsLoaded becomes
 * true only after a clean parse. When the page is draggable, the parsed content sits in a clipped
 * draggable view with a vertical scroll bar; otherwise it goes straight into this node. Size
 * changes reported by the parsed document set this page's height and are passed on through
 * OnSizeChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIHtmlPage : UINode
{
    #region Variables

    /// <summary>
    /// Vertical list the DOM renders into; its height becomes this page's height in
    /// OnPageChangeSize.
    /// </summary>
    private UILinkedList m_Content;
    /// <summary>
    /// Stays null unless the page was created draggable, which is why DoDisable and LoadContent
    /// test it before use.
    /// </summary>
    private UIDraggable m_Draggable;
    private bool m_DraggablePage;
    /// <summary>
    /// Set only after a successful parse, so a failed or interrupted load is tried again on the
    /// next enable.
    /// </summary>
    private bool m_IsLoaded;
    private string m_Request = string.Empty;
    #endregion

    #region Properties

    #endregion

    #region Events

    public event Action OnSizeChanged;

    #endregion

    #region Static

    public new static UIHtmlPage Create(UINode _Group, string _ID, Rect _Rect, string _Url, bool _DragablePage = true)
    {
        UIHtmlPage node = UITools.CreateObject<UIHtmlPage>(_Group, _ID);
        node.Create(_Rect, _Url, _DragablePage);
        return node;
    }

    public static float DEPTH_WIDTH { get { return 50f; } }
    public static int NUM_LINES_PER_ITEM { get { return 2; } }

    #endregion

    #region UINode implementation

    /// <summary>
    /// The request string is kept so DoEnable can repeat the load later.
    /// </summary>
    public void Create(Rect _Rect, string _Request, bool _DrggablePage)
    {
        base.Create(_Rect);
        m_DraggablePage = _DrggablePage;
        m_Request = _Request;
        StartCoroutine(LoadContent(m_Request));
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        if (!m_IsLoaded && !String.IsNullOrEmpty(m_Request))
        {
            // Clears the loader or error text left by the earlier attempt before LoadContent adds
            // a fresh loader.
            RemoveAllNodes();
            StartCoroutine(LoadContent(m_Request));
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        if (m_Draggable.IsNotNULL())
            m_Draggable.ResetMoves();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Stops a pending download or parse so its later steps don't run against a destroyed node.
        StopAllCoroutines();
    }

    #endregion

    #region Methods

    IEnumerator LoadContent(string _Url)
    {
        UILoader loader = UILoader.Create(this, "loader", RectInLCS);
        HttpManager.Request request = null;

        yield return HttpManager.GETCoroutine("html", _Url, (_www) =>
        {
            request = _www;
        });

        // The node may be destroyed while the request is in flight, so stop before touching any of
        // its members.
        if (this.IsNULL())
            yield break;

        if (!string.IsNullOrEmpty(request.error))
        {
            OnError(request.error);
        } else
        {
            float startTime = Time.realtimeSinceStartup;
            if (!String.IsNullOrEmpty(request.text))
            {
                if (m_DraggablePage)
                {
                    m_Draggable = UIDraggable.Create(this, "html_view", RectInLCS, new Vector2(0f, 1f), false);
                    m_Content = UILinkedList.Create(m_Draggable, "html_content", new Rect(0f, 0f, m_Draggable.Rect.width, m_Draggable.Rect.height), UILinkedList.Direction.Vertical);
                    m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
                    m_Draggable.Movable = m_Content;
                }
                else
                {
                    m_Content = UILinkedList.Create(this, "html_content", RectInLCS, UILinkedList.Direction.Vertical);
                }
                // Kept hidden while parsing fills it, then shown and committed in one step once
                // parsing succeeds.
                m_Content.gameObject.SetActive(false);

                if (m_Draggable.IsNotNULL())
                    UIScrollView.Create(this, "scroll_view", RectInLCS, m_Draggable, new Vector2(10f, 0f), UIScrollView.Oreintation.Vertical);

                UIHtml.DOM dom = UIHtml.DOM.Create(m_Content, request.text, _Url);
                dom.OnSizeChanged += OnPageChangeSize;

                // Parsing runs as a nested coroutine started on this node, so StopAllCoroutines in
                // DoDestroy also ends it.
                yield return StartCoroutine(dom.ParseCoroutine(this));

                if (dom.Error != UIHtml.DOM.ERROR.NONE)
                {
                    OnError(Language.Get("ERROR_CANT_LOAD_DATA"));
                }
                else
                {
                    loader.Remove();
                    m_Content.gameObject.SetActive(true);
                    m_Content.CommitChanges();
                    if (OnSizeChanged != null)
                        OnSizeChanged();
                    m_IsLoaded = true;
                }
            }
            // Logged whether or not the response body had text and whether or not parsing
            // succeeded.
            Print.Log("Parse time: " + (Time.realtimeSinceStartup - startTime).ToString() + " sec");
        }
    }

    void OnPageChangeSize()
    {
        // Keeps x, y and width and takes only the content list's current height.
        Rect = new Rect(Rect.x, Rect.y, Rect.width, m_Content.Rect.height);

        if (OnSizeChanged != null)
            OnSizeChanged();
    }

    void OnError(string _Error)
    {
        // Drops every child, including the loader and any partial content, before the localized
        // message is added.
        RemoveAllNodes();
        UIText.Create(this, "error", RectInLCS, Language.Get("HELP_CENTER_CANT_LOAD_PAGE"), UIRender.GetStyle("menu_message_label"));
    }

    #endregion
}
