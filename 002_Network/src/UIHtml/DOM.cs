/*
 * Turns an HTML string into a tree of UI nodes and lays it out over several frames. Create stores
 * the source and URL. A caller then runs ParseCoroutine, which reads the body's text direction and
 * builds a UIHTMLBody with parsing deferred. The coroutine steps that body's ParseIteration once
 * per frame, then runs width, height and rect passes over the nodes from GetChilds, yielding when
 * a frame's time slice ends. After that the DOM's height follows the body's, and OnSizeChanged
 * reports each change. Any exception while building or parsing sets Error to PARSE_ERROR and ends
 * the coroutine.
 */
namespace UIHtml
{
    using HtmlAgilityPack;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using UnityEngine;

    public class DOM : UINode
    {
        /// <summary>
        /// Time slice per frame for the layout passes, about 1/15 of a second; once it has passed,
        /// the pass yields and a new slice starts.
        /// </summary>
        private const float CREATION_TIME_OUT = 0.06666667f;
        private string m_Src;
        private string m_Url;
        private UIHTMLBody m_Root;
        private ERROR m_Error;

        /// <summary>
        /// Raised after the DOM's height is copied from the body, both at the end of ParseCoroutine
        /// and whenever the body reports a size change.
        /// </summary>
        public event Action OnSizeChanged;

        /// <summary>
        /// Creates the DOM as a child of _Group, filling _Group's rect; nothing is parsed until
        /// ParseCoroutine is run.
        /// </summary>
        public static DOM Create(UINode _Group, string _Src, string _Url = null)
        {
            DOM _DOM = UITools.CreateObject<DOM>(_Group, "DOM");
            _DOM.Create(_Group.RectInLCS, _Src, _Url);
            return _DOM;
        }

        public IEnumerator ParseCoroutine(UINode _Iterator)
        {
            try
            {
                HtmlDocument document = new HtmlDocument();
                document.Load(new StringReader(this.m_Src));
                // The first body element found supplies the text direction and becomes the root
                // block.
                HtmlNode body = document.DocumentNode.Descendants().FirstOrDefault<HtmlNode>(delegate (HtmlNode d) {
                    return d.Name == "body";
                });
                // Alignment is left unless the body's inline style says direction: rtl.
                this.Align = ALIGN.LEFT;
                string dirStyle = this.GetDirectionStyle(body);
                if (!string.IsNullOrEmpty(dirStyle))
                {
                    if (dirStyle == "right")
                    {
                        this.Align = ALIGN.RIGHT;
                    }
                    else
                    {
                        this.Align = ALIGN.LEFT;
                    }
                }
                // The body is built with immediate parsing off, so the loop below spreads parsing
                // out, one source node per frame.
                this.m_Root = UIHTMLBody.Create(this, body, this);
            }
            catch (Exception exception)
            {
                Print.LogError("Build dom exception: " + exception.Message);
                this.m_Error = ERROR.PARSE_ERROR;
                yield break;
            }
            bool parseDone = false;
            while (!parseDone)
            {
                try
                {
                    // Each call handles one pending child node of the body and returns true once
                    // none remain.
                    parseDone = this.m_Root.ParseIteration();
                }
                catch (Exception exception)
                {
                    Print.LogError("Parse dom exception: " + exception.Message);
                    this.m_Error = ERROR.PARSE_ERROR;
                    yield break;
                }
                yield return null;
            }
            List<UIHTMLNode> childs = new List<UIHTMLNode>();
            this.m_Root.GetChilds(ref childs);
            // The slice starts at the current time, so the first check passes at once and the pass
            // yields after its first node; after that each frame gets about 1/15 s.
            float yieldTime = Time.realtimeSinceStartup;
            foreach (UIHTMLNode node in childs)
            {
                // Widths are computed first because heights are computed from a width; the body's
                // AdjustWidth runs before any height is taken.
                node.CalcDirtyWidth(this.Rect.width);
                if (Time.realtimeSinceStartup > yieldTime)
                {
                    yieldTime = Time.realtimeSinceStartup + CREATION_TIME_OUT;
                    yield return null;
                }
            }
            this.m_Root.AdjustWidth();
            yieldTime = Time.realtimeSinceStartup;
            foreach (UIHTMLNode node in childs)
            {
                node.CalcDirtyHeight();
                if (Time.realtimeSinceStartup > yieldTime)
                {
                    yieldTime = Time.realtimeSinceStartup + CREATION_TIME_OUT;
                    yield return null;
                }
            }
            this.m_Root.AdjustHeight();
            yieldTime = Time.realtimeSinceStartup;
            foreach (UIHTMLNode node in childs)
            {
                node.CalcRectForChilds();
                if (Time.realtimeSinceStartup > yieldTime)
                {
                    yieldTime = Time.realtimeSinceStartup + CREATION_TIME_OUT;
                    yield return null;
                }
            }
            // The DOM takes the body's final size; child placements are updated one frame later.
            this.Rect = new Rect(this.Rect.x, this.Rect.y, this.m_Root.Width, this.m_Root.Height);
            yield return null;
            this.m_Root.UpdateChildNodesPlacements();
            yield return null;
            // Subscribing only after layout lets later size changes of the body resize the DOM;
            // the direct call applies the current height and raises OnSizeChanged once.
            this.m_Root.OnSizeChanged += new Action(this.OnChangeSizeDOM);
            this.OnChangeSizeDOM();
        }

        private void Create(Rect _Rect, string _Src, string _Url)
        {
            base.Create(_Rect);
            this.m_Src = _Src;
            this.m_Url = _Url;
            this.m_Error = ERROR.NONE;
        }

        /// <summary>
        /// Splits the style attribute on semicolons and each part on colons, trimming and
        /// lowercasing name and value. For "color:red; Direction: RTL" it returns "right", any
        /// other direction value gives "left", and no direction property gives null.
        /// </summary>
        private string GetDirectionStyle(HtmlNode _Node)
        {
            string attributeValue = _Node.GetAttributeValue("style", string.Empty);
            string[] strArray = attributeValue.Split(new string[] { ";" }, StringSplitOptions.None);
            if (strArray == null)
            {
                return null;
            }
            for (int i = 0; i < strArray.Length; i++)
            {
                string str2 = strArray[i];
                if (str2 != null)
                {
                    string[] strArray2 = str2.Split(new string[] { ":" }, StringSplitOptions.None);
                    if (strArray2.Length > 1)
                    {
                        if (((strArray2[0] != null) && (strArray2[1] != null)) && (strArray2[0].Trim().ToLowerInvariant() == "direction"))
                        {
                            if (strArray2[1].Trim().ToLowerInvariant() == "rtl")
                            {
                                return "right";
                            }
                            return "left";
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Escapes newlines, tabs and double quotes as backslash sequences, so a line break becomes
        /// the two characters \n.
        /// </summary>
        private string ToVar(string _Src)
        {
            _Src = _Src.Replace("\n", @"\n");
            _Src = _Src.Replace("\t", @"\t");
            _Src = _Src.Replace("\"", "\\\"");
            return _Src;
        }

        /// <summary>
        /// Host of the page URL, or empty when no URL was given; images use it to build full
        /// addresses from relative paths. A non-empty URL that System.Uri cannot parse as absolute
        /// throws.
        /// </summary>
        public string URI() =>
            (string.IsNullOrEmpty(this.m_Url) ? string.Empty : new Uri(this.m_Url).Host);

        /// <summary>
        /// Keeps position and width and copies only the body's height.
        /// </summary>
        private void OnChangeSizeDOM()
        {
            this.Rect = new Rect(this.Rect.x, this.Rect.y, this.Rect.width, this.m_Root.Height);
            if (OnSizeChanged != null) OnSizeChanged();
        }

        /// <summary>
        /// NONE after Create; PARSE_ERROR once building or parsing threw.
        /// </summary>
        public ERROR Error =>
            this.m_Error;

        public ALIGN Align { get; private set; }

        public enum ERROR
        {
            NONE,
            PARSE_ERROR
        }
    }
}
