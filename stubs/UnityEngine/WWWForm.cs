// Stand-in for UnityEngine.WWWForm: form fields sent as an application/x-www-form-urlencoded body.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            // A null value is stored here as an empty string, unlike Unity, whose WWWForm passes
            // the value straight to the encoding, so null throws there.
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The body: name=value pairs joined by '&amp;', each escaped with WWW.EscapeURL.
        /// </summary>
        public byte[] data
        {
            get
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in m_Fields)
                {
                    if (body.Length > 0)
                    {
                        body.Append('&');
                    }
                    body.Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
            }
        }
    }
}
