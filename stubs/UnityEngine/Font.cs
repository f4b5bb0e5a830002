// Stand-in for UnityEngine.Font: a font and the material its glyph texture is drawn with.
using System;

namespace UnityEngine
{
    public class Font : Object
    {
        /// <summary>
        /// Raised when a dynamic font's glyph texture was rebuilt. The stand-in renders no glyphs, so
        /// its font textures never need rebuilding and the event is never raised.
        /// </summary>
#pragma warning disable CS0067
        public static event Action<Font> textureRebuilt;
#pragma warning restore CS0067

        public Material material { get; set; }
    }
}
