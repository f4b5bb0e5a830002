// Stand-in for UnityEngine.Experimental.Networking.UnityWebRequest: a real HTTP GET by HttpClient,
// started by Send (an AsyncOperation a coroutine can wait for). Redirects are followed, and url then
// gives the final address.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Experimental.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private string m_Url;
        private volatile bool m_Done;
        private string m_Error;
        private long m_ResponseCode;

        private UnityWebRequest(string _Url)
        {
            m_Url = _Url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        /// <summary>
        /// The request address; after a followed redirect, the final one.
        /// </summary>
        public string url
        {
            get { return m_Url; }
            set { m_Url = value; }
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        public bool isError
        {
            get { return m_Done && m_Error != null && m_ResponseCode == 0; }
        }

        public string error
        {
            get { return m_Error; }
        }

        public long responseCode
        {
            get { return m_ResponseCode; }
        }

        public AsyncOperation Send()
        {
            string address = m_Url;
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await WWW.s_Client.GetAsync(address).ConfigureAwait(false))
                    {
                        m_ResponseCode = (long)response.StatusCode;
                        m_Url = response.RequestMessage.RequestUri.ToString();
                    }
                }
                catch (Exception e)
                {
                    m_Error = (e.InnerException ?? e).Message;
                }
                finally
                {
                    m_Done = true;
                }
            });
            return new AsyncOperation(() => m_Done, () => m_Done ? 1f : 0f);
        }

        public void Dispose()
        {
            // Nothing to free: the response is released as soon as it has been read.
        }
    }
}
