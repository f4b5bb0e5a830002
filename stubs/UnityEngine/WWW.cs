// Stand-in for UnityEngine.WWW: a real HTTP request run by HttpClient in the background (GET, or POST
// when there is post data); a coroutine yielding it resumes once isDone. Also the URL escaping helpers
// (EscapeURL/UnEscapeURL) with Unity's rules. The stand-in device's network reaches only this machine,
// where the stand-in servers run: a request to any other address fails as on a device with no route.
// Over https it trusts the stand-in server's self-signed certificate for 127.0.0.1, there only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The constructor builds an HttpRequestMessage and hands it to Send on a thread-pool task.
    /// Send fills the headers as soon as they arrive and streams the body while counting bytes for
    /// progress. It then records any failure and sets the done flag last, in a finally block. Until
    /// that flag is set, bytes, text and error report empty or null, so callers must poll isDone or
    /// yield the object. Dispose cancels the token Send uses, which makes it record "Aborted".
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Characters EscapeURL always escapes (besides control and non-ASCII bytes); space becomes '+'.
        /// </summary>
        private const string URL_FORBIDDEN = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        internal static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
        {
            ConnectCallback = ConnectToThisMachine,
            SslOptions = { RemoteCertificateValidationCallback = TrustLoopback }
        });

        private static bool TrustLoopback(object _Stream, System.Security.Cryptography.X509Certificates.X509Certificate _Certificate, System.Security.Cryptography.X509Certificates.X509Chain _Chain, SslPolicyErrors _Errors)
        {
            return _Errors == SslPolicyErrors.None || (_Errors == SslPolicyErrors.RemoteCertificateChainErrors
                && ((SslStream)_Stream).TargetHostName == "127.0.0.1" && _Certificate.Subject == "CN=127.0.0.1");
        }

        private static async ValueTask<Stream> ConnectToThisMachine(SocketsHttpConnectionContext _Context, CancellationToken _Cancel)
        {
            IPAddress[] addresses = await Dns.GetHostAddressesAsync(_Context.DnsEndPoint.Host, _Cancel).ConfigureAwait(false);
            IPAddress address = Array.Find(addresses, IPAddress.IsLoopback);
            if (address == null)
            {
                throw new HttpRequestException("Cannot connect to destination host");
            }
            Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            await socket.ConnectAsync(address, _Context.DnsEndPoint.Port, _Cancel).ConfigureAwait(false);
            return new NetworkStream(socket, true);
        }

        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private long m_Downloaded;
        private long m_Expected = -1;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        /// <summary>
        /// Starts the request. Post data without a Content-Type header is sent as a form
        /// (application/x-www-form-urlencoded), as Unity does.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            Task.Run(() => Send(request));
        }

        private async Task Send(HttpRequestMessage _Request)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(_Request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token).ConfigureAwait(false))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    headers["STATUS"] = string.Format("HTTP/{0} {1} {2}", response.Version, (int)response.StatusCode, response.ReasonPhrase);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    {
                        // Header keys keep the server's spelling, whereas Unity upper-cases them.
                        // The dictionary compares case-insensitively, so lookups with either
                        // spelling still match, but enumerated keys differ.
                        headers[header.Key] = string.Join(", ", header.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                    {
                        headers[header.Key] = string.Join(", ", header.Value);
                    }
                    m_Headers = headers;
                    m_Expected = response.Content.Headers.ContentLength ?? -1;
                    MemoryStream body = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token).ConfigureAwait(false)) > 0)
                        {
                            body.Write(buffer, 0, read);
                            Interlocked.Add(ref m_Downloaded, read);
                        }
                    }
                    m_Bytes = body.ToArray();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                m_Error = "Aborted";
            }
            catch (Exception e)
            {
                Exception inner = e.InnerException ?? e;
                m_Error = inner.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        public override bool keepWaiting
        {
            get { return !m_Done; }
        }

        /// <summary>
        /// Null while running and after success; the failure text otherwise (e.g. "404 Not Found").
        /// </summary>
        public string error
        {
            get { return m_Done ? m_Error : null; }
        }

        public float progress
        {
            get { return m_Done ? 1f : m_Expected > 0 ? (float)Interlocked.Read(ref m_Downloaded) / m_Expected : 0f; }
        }

        public int bytesDownloaded
        {
            get { return (int)Interlocked.Read(ref m_Downloaded); }
        }

        public byte[] bytes
        {
            get { return m_Done ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            // This always decodes as UTF-8 and ignores any charset in the response's Content-Type.
            // Unity picks the encoding from that charset.
            get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return m_Headers; }
        }

        /// <summary>
        /// The downloaded image as a new texture (a small error texture when the data is no image).
        /// </summary>
        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                result.LoadImage(bytes);
                return result;
            }
        }

        public Texture2D textureNonReadable
        {
            // This gives the same texture as texture, whereas Unity returns a texture that is not
            // readable.
            get { return texture; }
        }

        /// <summary>
        /// Aborts the request if it is still running.
        /// </summary>
        public void Dispose()
        {
            if (!m_Done)
            {
                m_Cancel.Cancel();
            }
        }

        // Escaping

        public static string EscapeURL(string s)
        {
            return EscapeURL(s, Encoding.UTF8);
        }

        /// <summary>
        /// Unity's URL escaping: space becomes '+', control, non-ASCII and reserved characters become
        /// %xx (lower-case hex); letters, digits and -_.*()~ stay.
        /// </summary>
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder result = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                if (b == (byte)' ')
                {
                    result.Append('+');
                }
                else if (b < 32 || b > 126 || URL_FORBIDDEN.IndexOf((char)b) >= 0)
                {
                    result.Append('%').Append(b.ToString("x2"));
                }
                else
                {
                    result.Append((char)b);
                }
            }
            return result.ToString();
        }

        public static string UnEscapeURL(string s)
        {
            return UnEscapeURL(s, Encoding.UTF8);
        }

        /// <summary>
        /// Reverses EscapeURL: '+' becomes space and %xx the byte, decoded with e.
        /// </summary>
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null)
            {
                return null;
            }
            List<byte> bytes = new List<byte>();
            byte[] raw = Encoding.UTF8.GetBytes(s);
            for (int i = 0; i < raw.Length; ++i)
            {
                if (raw[i] == (byte)'+')
                {
                    bytes.Add((byte)' ');
                }
                else if (raw[i] == (byte)'%' && i + 2 < raw.Length && IsHex(raw[i + 1]) && IsHex(raw[i + 2]))
                {
                    bytes.Add(Convert.ToByte(Encoding.ASCII.GetString(raw, i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.Add(raw[i]);
                }
            }
            return e.GetString(bytes.ToArray());
        }

        private static bool IsHex(byte _B)
        {
            return (_B >= '0' && _B <= '9') || (_B >= 'a' && _B <= 'f') || (_B >= 'A' && _B <= 'F');
        }
    }
}
