// Stand-in for UnityEngine.ContextMenu: an editor context-menu entry for a method (kept for reflection).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }

        public string menuItem { get; private set; }
    }
}
