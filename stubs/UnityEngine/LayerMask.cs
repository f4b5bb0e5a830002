// Stand-in for UnityEngine.LayerMask: layer names of the project's tag manager and their numbers.
namespace UnityEngine
{
    /// <summary>Maps layer names to layer numbers.</summary>
    public struct LayerMask
    {
        /// <summary>
        /// Layer names by number as the project's tag manager would set them: Unity's built-ins, then
        /// 8 to 12 for the interface layers the game numbers itself (Layers), then the named 3D layers.
        /// </summary>
        private static readonly string[] m_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, null, null, null, null, "ShadowTexture", "Ball", "Prerender" };

        /// <summary>The number of a named layer, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string _LayerName)
        {
            return System.Array.IndexOf(m_Names, _LayerName);
        }
    }
}
