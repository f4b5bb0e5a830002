/*
 * An img element laid out as a fixed-size box, 400 by 400 unless the style sets width or height.
 * Create reads the src, uistyle, effect and ownAtlas attributes, and CalcRectForChilds then draws
 * the image. A named UI style is used if one is found. Otherwise the image is fetched from the src
 * address and either loaded as a separate texture or shown as a web image. PostProcessImage can
 * lay a highlight or darkened overlay over the result.
 */
namespace UIHtml
{
    using HtmlAgilityPack;
    using System;
    using UnityEngine;

    public class UIHTMLImage : UIHTMLNode
    {
        /// <summary>
        /// Set by the effect attribute; anything other than highlight or fade leaves NONE.
        /// </summary>
        private EFFECT m_Effect;
        private string m_HrefAttr;
        private DOM m_DOM;
        private string m_ImageUIStyle = string.Empty;
        private bool m_OwnAtlas;

        /// <summary>
        /// Images default to 400 high when no height is given.
        /// </summary>
        protected override float CalcHeight(float _Width) =>
            ((this.NodeStyle.Height != 0f) ? this.NodeStyle.Height : 400f);

        public override void CalcRectForChilds()
        {
            // Captured by the texture callback, so the image gets the size from when layout ran,
            // not from when the texture arrives.
            Rect imageRect = new Rect(0f, 0f, base.Width, base.Height);
            // An unknown style name yields no style and falls back to loading from src.
            UIStyle style = !string.IsNullOrEmpty(this.m_ImageUIStyle) ? UIRender.GetStyle(this.m_ImageUIStyle) : null;
            if (style == null)
            {
                string domUri = this.m_DOM.URI();
                // A src without :// is taken as a path on the page's host. For example, page host
                // h and src /b.png give the default scheme followed by h/b.png.
                string uri = !this.m_HrefAttr.Contains("://") ? string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}{1}", domUri, this.m_HrefAttr) : this.m_HrefAttr;
                UIStyle imageStyle = AtlasManager.instance.PrefetchGenericImage(uri, false, (int) base.Width);
                if (this.m_OwnAtlas)
                {
                    AtlasManager.instance.LoadTextureOrGetFromCache(imageStyle.StateNormal.SpriteRequest, delegate (Texture2D _Texture) {
                        // The node may be destroyed before the texture arrives; the callback then
                        // does nothing.
                        if (this.IsNULL())
                        {
                            return;
                        }
                        if (_Texture == null)
                        {
                            Print.LogError("Couldn't load image!");
                        }
                        else
                        {
                            this.PostProcessImage(UITextureImage.Create(this, "img", imageRect, _Texture, UIScaleMode.StretchToFill));
                        }
                    });
                }
                else
                {
                    // Without ownAtlas the prefetched style is shown by a web image scaled to fit;
                    // the texture path instead stretches to fill.
                    this.PostProcessImage(UIWebImage.Create(this, "webimage", imageRect, imageStyle, false, true, UIScaleMode.ScaleToFit, UIReflectType.None));
                }
            }
            else
            {
                this.PostProcessImage(UIImage.Create(this, "img", imageRect, style));
            }
        }

        public static UIHTMLImage Create(UINode _Group, HtmlNode _TextNode, DOM _DOM)
        {
            UIHTMLImage image = UITools.CreateObject<UIHTMLImage>(_Group, "htmlimg");
            image.Create(new Rect(0f, 0f, 0f, 0f));
            image.OptimizeStrategy = UIOptimizeStrategy.Follow;
            image.m_DOM = _DOM;
            image.InitDefaultParams(_TextNode, _DOM);
            image.m_HrefAttr = _TextNode.GetAttributeValue("src", string.Empty);
            image.m_ImageUIStyle = _TextNode.GetAttributeValue("uistyle", string.Empty);
            // Effect names are compared case-insensitively; ownAtlas must be exactly the lowercase
            // string true.
            string str = _TextNode.GetAttributeValue("effect", "none");
            if (str.ToLowerInvariant() == "highlight")
            {
                image.m_Effect = EFFECT.HIGHLIGHT;
            }
            if (str.ToLowerInvariant() == "fade")
            {
                image.m_Effect = EFFECT.FADE;
            }
            string str2 = _TextNode.GetAttributeValue("ownAtlas", "false");
            image.m_OwnAtlas = str2 == "true";
            return image;
        }

        protected override float CalcWidth(float _MaxAvaibleWidth) =>
            ((this.NodeStyle.Width != 0f) ? this.NodeStyle.Width : 400f);

        /// <summary>
        /// Overlays are created after the image, covering the whole node; fade uses a dark style at
        /// 30% alpha. A missing overlay style is skipped.
        /// </summary>
        private void PostProcessImage(UINode img)
        {
            if (this.m_Effect == EFFECT.HIGHLIGHT)
            {
                UIStyle highlightStyle = UIRender.GetStyle("Card_highlight");
                if (highlightStyle != null)
                {
                    UIImage.Create(this, "card_highlight", new Rect(0f, 0f, base.Width, base.Height), highlightStyle);
                }
            }
            if (this.m_Effect == EFFECT.FADE)
            {
                UIStyle darkStyle = UIRender.GetStyle("Card_dark");
                if (darkStyle != null)
                {
                    UIImage.Create(this, "Card_dark", new Rect(0f, 0f, base.Width, base.Height), darkStyle).SetAlpha(0.3f);
                }
            }
        }

        /// <summary>
        /// Empty because the image and overlays sit at the node's origin with its full size, so
        /// there is nothing to place.
        /// </summary>
        protected override void UpdateChildNodesPlacementsInternal()
        {
        }

        protected override void AdjustWidthForChilds()
        {
        }

        protected override void AdjustHeightForChilds()
        {
        }

        private enum EFFECT
        {
            NONE,
            HIGHLIGHT,
            FADE
        }
    }
}
