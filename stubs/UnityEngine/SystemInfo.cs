// Stand-in for UnityEngine.SystemInfo: a mid-range Android phone. The unique id is made once and kept
// in the device folder (Application.persistentDataPath), so it survives restarts.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Facts about the device the app runs on.</summary>
    public static class SystemInfo
    {
        private const string IdFileName = "device-id.txt";

        private static string m_DeviceUniqueIdentifier;

        /// <summary>A 32-hex-digit id, made on first use and kept across runs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (m_DeviceUniqueIdentifier == null)
                {
                    string path = Path.Combine(Application.persistentDataPath, IdFileName);
                    if (File.Exists(path))
                    {
                        m_DeviceUniqueIdentifier = File.ReadAllText(path).Trim();
                    }
                    if (string.IsNullOrEmpty(m_DeviceUniqueIdentifier))
                    {
                        m_DeviceUniqueIdentifier = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(Application.persistentDataPath);
                        File.WriteAllText(path, m_DeviceUniqueIdentifier);
                    }
                }
                return m_DeviceUniqueIdentifier;
            }
        }

        public static string graphicsDeviceName { get { return "Mali-T880"; } }
        public static bool supportsVibration { get { return true; } }

        /// <summary>The formats a phone GPU of that class renders to: all the code asks for.</summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat _Format)
        {
            return _Format == RenderTextureFormat.ARGB32 || _Format == RenderTextureFormat.Depth || _Format == RenderTextureFormat.R8;
        }
    }
}
