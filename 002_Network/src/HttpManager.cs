/*
 * Runs HTTP GET and POST requests as coroutines on a single scene component, and falls back to a
 * relay proxy when a direct request fails or lacks an expected response header. Every public GET
 * and POST entry point goes through DoRequest, which starts DoRequestCoroutine on the stored
 * instance. That coroutine waits for a slot in a shared counter, makes the direct request unless
 * proxy use is predicted, and then retries through the proxy when the proxy is allowed. Request
 * wraps a Unity WWW and exposes its result through getters that tolerate a missing transfer.
 * Success counters kept across requests decide when later requests go to the proxy first, and
 * RemoteConfig can replace the proxy address.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HttpManager : MonoBehaviour
{
    /// <summary>
    /// Response header name and value that checkMagic requires, compared ignoring case. When the
    /// proxy is allowed, a direct response without them sends the request through the proxy.
    /// </summary>
    private const string VALID_HEADER_KEY = "P-Magic-Token";
    private const string VALID_HEADER_VALUE = "i-am-here";

    public static HttpManager instance = null;
    /// <summary>
    /// Attempt counts for the direct loop and the proxy loop in DoRequestCoroutine. At 1 each, a
    /// loop makes one attempt, and its retry delay is followed by loop exit.
    /// </summary>
    private const int NUM_BASE_REQUESTS = 1;
    private const int NUM_PROXY_REQUESTS = 1;
    /// <summary>
    /// Queue limit for DoRequestCoroutine. A queued request waits while m_CoroutinesQty is greater
    /// than this value, so up to 11 queued requests can be in flight at once.
    /// </summary>
    private const int MUM_COROUTINES = 10;

    /// <summary>
    /// Only URLs whose scheme, as returned by Utility.GetSchemeFromURL, is in this list may go
    /// through the proxy. Any other scheme forces a direct-only request.
    /// </summary>
    private readonly List<string> PROXY_GRANTED_SCHEMES =
        new List<string>()
        {
            "http",
            "https",
        };
    /// <summary>
    /// Wraps one WWW transfer, sent either straight to the target URL or posted to the proxy, and
    /// records which one for logging. After Abort the WWW is dropped, so the getters return empty
    /// values and the error comes from m_error.
    /// </summary>
    public class Request
    {
        private string m_Url;
        private bool m_IsProxy;
        private WWW m_Request;
        private string m_error;

        /// <summary>
        /// Direct request: the WWW starts at once with the given body and headers, and a null body
        /// makes it a GET.
        /// </summary>
        public static Request init(string _URL, byte[] _PostData, 
                                    Dictionary<string, string> _Headers)
        {
            Request ret = new Request();
            ret.m_Request = new WWW(_URL, _PostData, _Headers);
            ret.m_Url = _URL;
            ret.m_IsProxy = false;
            return ret;
        }
        /// <summary>
        /// Proxy request: the target is described in form fields (the URL; POST when there is a
        /// body, otherwise GET; a Base64 flag; the Base64 body) and posted to ProxyUrl, which
        /// carries a new random query value.
        /// </summary>
        public static Request initWithProxy(string _URL, byte[] _PostData,
                                            Dictionary<string, string> _Headers)
        {
            WWWForm form = new WWWForm();
            form.AddField("httpUrl", _URL);
            form.AddField("httpMethod", _PostData != null ? "POST" : "GET");
            form.AddField("httpBase64", 1);
            if (_PostData != null)
            {
                form.AddField("httpPayload", Convert.ToBase64String(_PostData));
            }
            Request ret = new Request{ m_Request = new WWW(ProxyUrl, form), m_Url = _URL, m_IsProxy = true};
            return ret;
        }

        public WWW www
        {
            get
            {
                return m_Request;
            }
        }
        public bool isDone
        {
            get 
            {
                // A null WWW counts as done, so an aborted request ends any loop waiting on
                // isDone.
                return m_Request == null || m_Request.isDone;
            }
        }
        public string error
        {
            get
            {
                return m_Request != null ? m_Request.error : m_error;
            }
        }
        public Texture2D texture
        {
            get
            {
                return m_Request != null ? m_Request.texture : null;
            }
        }
        public Texture2D textureNonReadable
        {
            get
            {
                return m_Request != null ? m_Request.textureNonReadable : null;
            }
        }
        public byte[] bytes
        {
            get
            {
                return m_Request != null ? m_Request.bytes : null;
            }
        }
        public int bytesDownloaded
        {
            get
            {
                return m_Request != null ? m_Request.bytesDownloaded : 0;
            }
        }
        public string text
        {
            get
            {
                return m_Request != null ? m_Request.text : string.Empty;
            }
        }
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                return m_Request != null ? m_Request.responseHeaders : null;
            }
        }
        public bool canAbort
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the transfer has finished and reported no error. An aborted request fails
        /// this check because Abort sets m_error.
        /// </summary>
        public bool isSuccess
        {
            get 
            {
                if (!isDone)
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(error))
                {
                    return false;
                }
                return true;
            }
        }

        public bool checkMagic
        {
            get
            {
                if (responseHeaders == null)
                {
                    return false;
                }

                // Copies the headers into a case-insensitive dictionary so that the casing the
                // server uses for header names does not matter.
                var headers = new Dictionary<string, string>(responseHeaders, StringComparer.OrdinalIgnoreCase);

                if (!headers.ContainsKey(VALID_HEADER_KEY) || !headers[VALID_HEADER_KEY].Equals(VALID_HEADER_VALUE, StringComparison.OrdinalIgnoreCase))
                {
                    if (Print.Enabled)
                    {
                        Print.LogError("[HttpManager] Invalid HTTP headers");
                    }
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Proxy requests are logged as warnings and direct requests as normal messages, so proxy
        /// traffic stands out in the log.
        /// </summary>
        public void LogRequest(string _LogName)
        {
            string msg = string.Format("[HttpManager] Begin request (isProxy={0}) for {1}: {2}", 
                                        m_IsProxy, _LogName, m_Url);
            if (m_IsProxy)
            {
                Print.LogWarning(msg);
            }
            else
            {
                Print.Log(msg);
            }
        }
        public void LogResult(string _LogName)
        {
            if (string.IsNullOrEmpty(error))
            {
                string msg;
                // Response text shorter than 10 KB (10240 characters) is logged in full. Longer
                // bodies are replaced by a placeholder.
                if (text != null && text.Length < 10 * 1024)
                {
                    msg = string.Format("[HttpManager] Finish request (isProxy = {0}) for {1}: {2}, url: {3}", 
                                        m_IsProxy, _LogName, text, m_Url);
                }
                else
                {
                    msg = string.Format("[HttpManager] Finish request (isProxy = {0}) for {1}: {2}, url: {3}", 
                                        m_IsProxy, _LogName, "[BIG DATA]", m_Url);
                }
               if (m_IsProxy)
                {
                    Print.LogWarning(msg);
                }
                else
                {
                    Print.Log(msg);
                }
            }
            else
            {
                Print.LogError(string.Format("[HttpManager] Finish request (isProxy = {0}) for {1} with ERROR: {2}, url: {3}", 
                                             m_IsProxy, _LogName, error, m_Url));
            }
        }
        /// <summary>
        /// Disposes an unfinished transfer and records a timeout error. Afterward isDone is true
        /// and isSuccess is false.
        /// </summary>
        public void Abort()
        {
            if (!m_Request.isDone)
            {
                m_Request.Dispose();
                m_Request = null;
                this.m_error = "Timeout connection request";
            }
        }
    }

    /// <summary>
    /// Asks PluginUtility to create the component. Awake then stores it in instance, which every
    /// static entry point uses.
    /// </summary>
    static HttpManager()
    {
        PluginUtility.CreateSinglton<HttpManager>();
    }
    
    /// <summary>
    /// Base proxy address. ProxyUrl appends a random number after "rand=".
    /// UpdateProxyFromRemoteConfig can replace this value, and the new value applies to all later
    /// requests.
    /// </summary>
    static private string m_ProxyUrl = "http://203.0.113.10/proxyroute/?rand=";
    
    /// <summary>
    /// These counters change only for requests where the proxy was allowed. m_SuccesfullCount
    /// counts successes on either path, and m_SuccesfullProxyCount counts only proxy successes.
    /// </summary>
    private int m_SuccesfullProxyCount = 0;
    private int m_SuccesfullCount = 0;
    private bool m_PredictProxy = false;
    private static string ProxyUrl
    {
        get
        {
            // Random.Range with int arguments excludes the maximum, so the number is between 0 and
            // int.MaxValue - 1, and each proxy URL differs.
            return string.Format("{0}{1}", m_ProxyUrl, UnityEngine.Random.Range(0, int.MaxValue).ToString());
        }
    }
    /// <summary>
    /// Prediction turns on once more than 15 requests have succeeded and more than half of them
    /// needed the proxy. It then stays on for the life of the component unless RemoteConfig
    /// disables it. Example: 20 successes with 11 through the proxy gives 20 &lt; 22, so later
    /// requests skip the direct attempt.
    /// </summary>
    private bool PredictProxy
    {
        get
        {
            if (RemoteConfig.HttpPredictionDisabled)
            {
                return false;
            }
            if (!m_PredictProxy)
            {
                m_PredictProxy = m_SuccesfullCount > 15 && m_SuccesfullCount < m_SuccesfullProxyCount * 2;
            }
            return m_PredictProxy;
        }
    }

    private int m_CoroutinesQty = 0;
    
    // Use this for initialization
    void Awake ()
    {
        instance = this;
    }

    void Start()
    {
        RemoteConfig.OnUpdateConfig += UpdateProxyFromRemoteConfig;
    }

    /// <summary>
    /// Stopped coroutines never reach their decrement, so the queue counter is reset here after
    /// they are stopped.
    /// </summary>
    void OnDestroy()
    {
        RemoteConfig.OnUpdateConfig -= UpdateProxyFromRemoteConfig;

        StopAllCoroutines();

        m_CoroutinesQty = 0;
    }
    
    /// <summary>
    /// Every public entry point forwards to DoRequest. The Coroutine variants return the handle so
    /// callers can yield until completion. A WWWForm supplies both its encoded body and its content
    /// headers.
    /// </summary>
    public static Coroutine POSTCoroutine(string _LogName, string _URL, byte[] _PostData, Action<Request> _OnFinish, bool _IgnoreProxy = false, bool _IgnoreQueue = false)
    {
        return DoRequest(_LogName, _URL, _PostData, null, _OnFinish, _IgnoreProxy, _IgnoreQueue);
    }
    
    public static Coroutine POSTCoroutine(string _LogName, string _URL, WWWForm _Form, Action<Request> _OnFinish, bool _IgnoreProxy = false, bool _IgnoreQueue = false)
    {
        return DoRequest(_LogName, _URL, _Form.data, _Form.headers, _OnFinish, _IgnoreProxy, _IgnoreQueue);
    }

    public static Coroutine GETCoroutine(string _LogName, string _URL, Action<Request> _OnFinish, bool _IgnoreProxy = false, bool _IgnoreQueue = false)
    {
        return DoRequest(_LogName, _URL, null, null, _OnFinish, _IgnoreProxy, _IgnoreQueue);
    }

    public static void GET(string _LogName, string _URL, Action<Request> _OnFinish, bool _IgnoreProxy = false, bool _IgnoreQueue = false)
    {
        DoRequest(_LogName, _URL, null, null, _OnFinish, _IgnoreProxy, _IgnoreQueue);
    }
    
    public static void POST(string _LogName, string _URL, byte[] _PostData, Action<Request> _OnFinish, bool _IgnoreProxy = false, bool _IgnoreQueue = false)
    {
        DoRequest(_LogName, _URL, _PostData, null, _OnFinish, _IgnoreProxy, _IgnoreQueue);
    }
    
    public static void POST(string _LogName, string _URL, WWWForm _Form, Action<Request> _OnFinish, bool _IgnoreProxy = false, bool _IgnoreQueue = false)
    {
        DoRequest(_LogName, _URL, _Form.data, _Form.headers, _OnFinish, _IgnoreProxy, _IgnoreQueue);
    }

    /// <summary>
    /// instance must already have been set by Awake before any request is made.
    /// </summary>
    private static Coroutine DoRequest(string _LogName, string _URL, byte[] _PostData, Dictionary<string, string> _Headers, Action<Request> _OnFinish, bool _IgnoreProxy, bool _IgnoreQueue)
    {
        return instance.StartCoroutine(instance.DoRequestCoroutine(_LogName, _URL, _PostData, _Headers, _OnFinish, _IgnoreProxy, _IgnoreQueue) );
    }

    /// <summary>
    /// When it completes, passes the last Request tried to _OnFinish whether or not it succeeded,
    /// so callers must check isSuccess themselves.
    /// </summary>
    private IEnumerator DoRequestCoroutine(string _LogName, string _URL, byte[] _PostData, Dictionary<string, string> _Headers, Action<Request> _OnFinish, bool _IgnoreProxy, bool _IgnoreQueue)
    {
        // Requests with _IgnoreQueue bypass the limit and never change the counter.
        if ( !_IgnoreQueue )
        {
            while ( m_CoroutinesQty > MUM_COROUTINES )
            {
                yield return null;
            }
            
            ++m_CoroutinesQty;
        }
        
        // The proxy is disallowed by remote config, by the caller, or by a URL scheme outside
        // PROXY_GRANTED_SCHEMES.
        bool ignoreProxy = RemoteConfig.IgnoreProxy || _IgnoreProxy;

        if (!PROXY_GRANTED_SCHEMES.Contains(Utility.GetSchemeFromURL(_URL)))
        {
            ignoreProxy = true;
        }

        bool predictProxy = PredictProxy && !ignoreProxy;
        
        if ( Print.Enabled )
        {
            Print.Log( string.Format( "[HttpManager] Prepare request (ignoreProxy = {0}, predictProxy = {1} [success_any={2}, success_proxy={3}]): {4}", 
                                      ignoreProxy, predictProxy, m_SuccesfullCount, m_SuccesfullProxyCount, _URL ) );
        }
        
        Request request = null;

        if (!predictProxy)
        {
            for (int loop = 0; loop < NUM_BASE_REQUESTS; ++loop)
            {
                request = Request.init(_URL, _PostData, _Headers);

                if (Print.Enabled)
                {
                    request.LogRequest(_LogName);
                }

                if (request.canAbort)
                {
                    var abortTime = Time.realtimeSinceStartup + 10;
                    while (!request.isDone)
                    {
                        if (request.bytesDownloaded == 0 && Time.realtimeSinceStartup > abortTime)
                        {
                            request.Abort();
                            break;
                        }

                        yield return null;
                    }
                }
                else
                {
                    yield return request.www;
                }

                if (Print.Enabled)
                {
                    request.LogResult(_LogName);
                }
                
                // A failed attempt waits 0.1 s before the next try. When the proxy is allowed, a
                // response that lacks the header is handled the same way.
                if (!request.isSuccess)
                {
                    yield return new WaitForSeconds(0.1f);
                    continue;
                }

                if (!ignoreProxy && !request.checkMagic)
                {
                    yield return new WaitForSeconds(0.1f);
                    continue;
                }

                break;
            }
        }
        
        // The proxy path runs when the direct attempt was skipped (request is still null) or its
        // result failed the header check. A failed direct request with no headers also fails
        // checkMagic.
        if (!ignoreProxy)
        {
            if (request == null || !request.checkMagic)
            {
                for (int loop = 0; loop < NUM_PROXY_REQUESTS; ++loop)
                {
                    request = Request.initWithProxy(_URL, _PostData, _Headers);
                    
                    if ( Print.Enabled )
                    {
                        request.LogRequest( _LogName );
                    }
                    
                    yield return request.www;
                    
                    if ( Print.Enabled )
                    {
                        request.LogResult( _LogName );
                    }
                    
                    if ( !request.isSuccess )
                    {
                        yield return new WaitForSeconds( 0.1f );
                        continue;
                    }
                    
                    break;
                }
                
                // Counters change only on this proxy-allowed path, and they feed PredictProxy for
                // later requests.
                if ( request.isSuccess )
                {
                    ++m_SuccesfullProxyCount;
                    ++m_SuccesfullCount;
                }
            }
            else if ( request.isSuccess )
            {
                ++m_SuccesfullCount;
            }
        }
        
        // The queue slot is released before _OnFinish runs.
        if ( !_IgnoreQueue )
        {
            --m_CoroutinesQty;
        }
           
        if ( _OnFinish != null )
        {
            _OnFinish( request );
        }
    }

    private void UpdateProxyFromRemoteConfig()
    {
        Uri result;
        if (Uri.TryCreate(RemoteConfig.ProxyURL, UriKind.Absolute, out result))
        {
            m_ProxyUrl = string.Format("{0}?rand=", result.GetComponents(UriComponents.SchemeAndServer | UriComponents.UserInfo | UriComponents.Path, UriFormat.Unescaped));
            Print.Log(string.Format("[HttpManager] Setting up the proxy to: {0}", m_ProxyUrl));
        }
    }
}
