// Stand-in for UnityEngine.TextAsset: a text or binary file loaded by Resources.Load.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(string _Name, byte[] _Bytes)
        {
            name = _Name;
            m_Bytes = _Bytes;
        }

        /// <summary>
        /// The file's content as UTF-8 text (a byte order mark is skipped).
        /// </summary>
        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
