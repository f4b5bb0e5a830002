global using hater;

using UnityEngine;

namespace hater
{
    /// <summary>
    /// Null and equality tests for UI nodes with Unity's object semantics: a node whose
    /// GameObject was destroyed counts as null, even while the C# reference is still held.
    /// UINode's own operators are obsolete, so callers use these instead.
    /// </summary>
    public static class ExtensionUINode
    {
        public static bool IsNULL(this UINode _Node)
        {
            return (Object)_Node == null;
        }

        public static bool IsNotNULL(this UINode _Node)
        {
            return (Object)_Node != null;
        }

        /// <summary>
        /// The same test for any engine object (a loaded asset, a GameObject).
        /// </summary>
        public static bool IsNULL(this Object _Object)
        {
            return _Object == null;
        }

        public static bool IsNotNULL(this Object _Object)
        {
            return _Object != null;
        }

        /// <summary>
        /// Two destroyed (or null) nodes are equal, as Unity's Object comparison has it.
        /// </summary>
        public static bool IsEqual(this UINode _Node, UINode _Other)
        {
            return (Object)_Node == (Object)_Other;
        }
    }
}
