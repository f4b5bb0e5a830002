using System;
using System.Net;
using System.Text;

namespace UrlTools
{
    /// <summary>
    /// URL query parsing.
    /// </summary>
    public static class HttpUtility
    {
        /// <summary>
        /// Adds the parameters of a query ("?a=1&amp;b=x%20y", the "?" optional) to _Result, decoded
        /// with _Encoding; a part without "=" is a value without a name.
        /// </summary>
        public static void ParseQueryString(string _Query, Encoding _Encoding, HttpValueCollection _Result)
        {
            string query = _Query.StartsWith("?") ? _Query.Substring(1) : _Query;
            foreach (string part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = part.IndexOf('=');
                string name = separator >= 0 ? WebUtility.UrlDecode(part.Substring(0, separator)) : null;
                string value = separator >= 0 ? part.Substring(separator + 1) : part;
                _Result.Add(name, _Encoding.GetString(WebUtility.UrlDecodeToBytes(_Encoding.GetBytes(value), 0, _Encoding.GetByteCount(value))));
            }
        }
    }
}
