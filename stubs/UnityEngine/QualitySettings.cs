// Stand-in for UnityEngine.QualitySettings: the project's quality level settings.
namespace UnityEngine
{
    public static class QualitySettings
    {
        /// <summary>Multisample count of the back buffer (0 or 1: none, else 2, 4 or 8).</summary>
        public static int antiAliasing { get; set; }
    }
}
