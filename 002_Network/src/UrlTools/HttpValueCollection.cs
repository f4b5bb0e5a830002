/*
 * Turns the inherited name/value store into a query string, writing one key=value pair per value,
 * so a key with several values is repeated.
 */
using System.Collections.Specialized;
using System.Text;

namespace UrlTools
{
    /// <summary>
    /// Query parameters by name; ToString gives them back as a URL query ("a=1&amp;b=2", values
    /// escaped).
    /// </summary>
    public class HttpValueCollection : NameValueCollection
    {
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (string key in AllKeys)
            {
                foreach (string value in GetValues(key))
                {
                    if (result.Length > 0)
                    {
                        result.Append('&');
                    }
                    // A null key, which NameValueCollection allows, writes only the value, with no
                    // '='.
                    if (key != null)
                    {
                        result.Append(System.Uri.EscapeDataString(key)).Append('=');
                    }
                    if (value != null)
                    {
                        result.Append(System.Uri.EscapeDataString(value));
                    }
                }
            }
            return result.ToString();
        }
    }
}
