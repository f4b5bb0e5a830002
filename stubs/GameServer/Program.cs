// Stand-in for the game's server and its web hosts, which can't be had: a plain loopback program with
// no game logic. It takes GameClient's TCP connection on 127.0.0.1 and answers each command line from
// reply files (replies/default.xml unless others are named; a later file adds to the verbs of the
// earlier ones and replaces those it names too; the format is described at the top of default.xml), and serves the web requests the client makes (remote config, images, HTML pages, form
// posts) from the files under www/, over http and, on the same port, https (a certificate for 127.0.0.1
// made at each start; the stand-in device trusts it for 127.0.0.1 only).
//
//   dotnet run --project stubs/GameServer -- [--port 7777] [--http-port 8080] [--replies FILE]... [--www DIR]
//
// The ports default to the ones the project settings (Resources/Project.xml) point at. A reply file or
// www directory is looked up as given and then beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
    public static class Program
    {
        private static readonly Regex REQUEST_ID = new Regex(@"\s-x(\d+)\s*$");
        private static readonly Regex PLACEHOLDER = new Regex(@"\{([A-Za-z])\}");

        /// <summary>
        /// The REPLY nodes of each command verb, and how many of them each verb has used.
        /// </summary>
        private static readonly Dictionary<string, List<XElement>> m_Replies = new Dictionary<string, List<XElement>>();
        private static readonly Dictionary<string, int> m_Used = new Dictionary<string, int>();

        private static string m_Www;

        public static int Main(string[] _Args)
        {
            int port = 7777;
            int httpPort = 8080;
            List<string> replies = new List<string>();
            string www = "www";
            for (int i = 0; i + 1 < _Args.Length; i += 2)
            {
                switch (_Args[i])
                {
                    case "--port": port = int.Parse(_Args[i + 1]); break;
                    case "--http-port": httpPort = int.Parse(_Args[i + 1]); break;
                    case "--replies": replies.Add(_Args[i + 1]); break;
                    case "--www": www = _Args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unknown option " + _Args[i]);
                        return 2;
                }
            }

            if (replies.Count == 0)
            {
                replies.Add("replies/default.xml");
            }
            foreach (string file in replies)
            {
                LoadReplies(Locate(file));
            }
            m_Www = Locate(www);

            // The web port takes http and https: each connection is passed on to the listener, on a
            // port of its own, once a TLS one is unwrapped.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int innerPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", innerPort));
            http.Start();
            Task.Run(() => ServeHttp(http));
            TcpListener web = new TcpListener(IPAddress.Loopback, httpPort);
            web.Start();
            Task.Run(() => ServeWeb(web, innerPort));

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("game server on 127.0.0.1:{0}, web on 127.0.0.1:{1}, www {2}", port, httpPort, m_Www);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private static async Task ServeWeb(TcpListener _Web, int _InnerPort)
        {
            X509Certificate2 certificate = LoopbackCertificate();
            while (true)
            {
                TcpClient client = await _Web.AcceptTcpClientAsync();
                _ = Task.Run(() => Relay(client, _InnerPort, certificate));
            }
        }

        private static async Task Relay(TcpClient _Client, int _InnerPort, X509Certificate2 _Certificate)
        {
            try
            {
                using (_Client)
                using (TcpClient inner = new TcpClient())
                {
                    await inner.ConnectAsync(IPAddress.Loopback, _InnerPort);
                    Stream outer = _Client.GetStream();
                    byte[] first = new byte[1];
                    // 0x16 opens a TLS handshake.
                    if (await _Client.Client.ReceiveAsync(first, SocketFlags.Peek) == 1 && first[0] == 0x16)
                    {
                        SslStream tls = new SslStream(outer);
                        await tls.AuthenticateAsServerAsync(_Certificate);
                        outer = tls;
                    }
                    Stream innerStream = inner.GetStream();
                    await Task.WhenAny(outer.CopyToAsync(innerStream), innerStream.CopyToAsync(outer));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("web connection error: " + exception.Message);
            }
        }

        /// <summary>
        /// A self-signed certificate for the address 127.0.0.1, made anew at each start.
        /// </summary>
        private static X509Certificate2 LoopbackCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
                }
            }
        }

        private static string Locate(string _Path)
        {
            if (File.Exists(_Path) || Directory.Exists(_Path))
            {
                return Path.GetFullPath(_Path);
            }
            return Path.Combine(AppContext.BaseDirectory, _Path);
        }

        private static void LoadReplies(string _File)
        {
            XDocument doc = XDocument.Load(_File);
            foreach (XElement command in doc.Root.Elements("COMMAND"))
            {
                string verb = (string)command.Attribute("VERB");
                m_Replies[verb] = new List<XElement>(command.Elements("REPLY"));
            }
            Console.WriteLine("replies from {0}: {1} commands", _File, doc.Root.Elements("COMMAND").Count());
        }

        /// <summary>
        /// The next REPLY of _Verb: they are used in order, and the last one again once all are used.
        /// Null for a verb the file does not name.
        /// </summary>
        private static XElement NextReply(string _Verb)
        {
            lock (m_Replies)
            {
                List<XElement> replies;
                if (!m_Replies.TryGetValue(_Verb, out replies) || replies.Count == 0)
                {
                    return null;
                }
                int used;
                m_Used.TryGetValue(_Verb, out used);
                m_Used[_Verb] = used + 1;
                return replies[Math.Min(used, replies.Count - 1)];
            }
        }

        private static void Serve(TcpClient _Client)
        {
            Console.WriteLine("client connected");
            NetworkStream stream = _Client.GetStream();
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            // Pushes with a DELAY go out after the replies sent before them, in order.
            Task sending = Task.CompletedTask;
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    Console.WriteLine("> " + line);
                    string verb = line.Split(' ')[0];
                    Match id = REQUEST_ID.Match(line);
                    Dictionary<char, string> flags = ParseFlags(line);
                    XElement reply = NextReply(verb);
                    if (reply == null)
                    {
                        if (id.Success)
                        {
                            Write(stream, string.Format("<R><R X=\"{0}\" CODE=\"ERROR\" MSG=\"{1} is not served by the stand-in server\"/></R>", id.Groups[1].Value, verb));
                        }
                        continue;
                    }
                    XElement answer = reply.Element("R");
                    if (answer != null)
                    {
                        XElement copy = new XElement(answer);
                        XElement head = copy.Element("R");
                        if (id.Success && head != null)
                        {
                            head.SetAttributeValue("X", id.Groups[1].Value);
                        }
                        Write(stream, Fill(copy, flags));
                    }
                    foreach (XElement push in reply.Elements("PUSH"))
                    {
                        int delay = (int?)push.Attribute("DELAY") ?? 0;
                        string text = Fill(push.Element("R"), flags);
                        if (delay == 0 && sending.IsCompleted)
                        {
                            Write(stream, text);
                        }
                        else
                        {
                            sending = sending.ContinueWith(_ => { Thread.Sleep(delay); Write(stream, text); });
                        }
                    }
                    XElement close = reply.Element("CLOSE");
                    if (close != null)
                    {
                        int delay = (int?)close.Attribute("DELAY") ?? 0;
                        sending = sending.ContinueWith(_ => { Thread.Sleep(delay); Console.WriteLine("closing the connection as the reply file asks"); _Client.Close(); });
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("connection error: " + exception.Message);
            }
            _Client.Close();
            Console.WriteLine("client disconnected");
        }

        /// <summary>
        /// The -&lt;letter&gt;&lt;value&gt; arguments of a command line, by letter.
        /// </summary>
        private static Dictionary<char, string> ParseFlags(string _Line)
        {
            Dictionary<char, string> flags = new Dictionary<char, string>();
            foreach (string token in _Line.Split(' '))
            {
                if (token.Length >= 2 && token[0] == '-' && !flags.ContainsKey(token[1]))
                {
                    flags[token[1]] = token.Substring(2);
                }
            }
            return flags;
        }

        /// <summary>
        /// The document as one line, with {letter} replaced by the command's -letter value.
        /// </summary>
        private static string Fill(XElement _Document, Dictionary<char, string> _Flags)
        {
            string text = _Document.ToString(SaveOptions.DisableFormatting);
            return PLACEHOLDER.Replace(text, m =>
            {
                string value;
                return _Flags.TryGetValue(m.Groups[1].Value[0], out value) ? Escape(value) : m.Value;
            });
        }

        private static string Escape(string _Value)
        {
            return System.Security.SecurityElement.Escape(_Value);
        }

        private static void Write(NetworkStream _Stream, string _Document)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(_Document + "\n");
            lock (_Stream)
            {
                try
                {
                    _Stream.Write(bytes, 0, bytes.Length);
                    Console.WriteLine("< " + _Document);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("write failed: " + exception.Message);
                }
            }
        }

        /// <summary>
        /// Answers every web request with the file at its path under www (the query is ignored), or
        /// 404. Every answer carries the header the client's HttpManager checks.
        /// </summary>
        private static void ServeHttp(HttpListener _Http)
        {
            while (true)
            {
                HttpListenerContext context = _Http.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                string body = string.Empty;
                if (request.HasEntityBody)
                {
                    using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                    {
                        body = reader.ReadToEnd();
                    }
                }
                Console.WriteLine("http {0} {1} {2}", request.HttpMethod, request.Url.PathAndQuery, body);
                response.AddHeader("P-Magic-Token", "i-am-here");
                string root = Path.GetFullPath(m_Www) + Path.DirectorySeparatorChar;
                string file = Path.GetFullPath(Path.Combine(m_Www, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
                if (file.StartsWith(root) && File.Exists(file))
                {
                    byte[] content = File.ReadAllBytes(file);
                    response.ContentType = ContentType(file);
                    response.ContentLength64 = content.Length;
                    response.OutputStream.Write(content, 0, content.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }

        private static string ContentType(string _File)
        {
            switch (Path.GetExtension(_File).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                case ".html": return "text/html; charset=utf-8";
                case ".xml": return "text/xml; charset=utf-8";
                default: return "application/json; charset=utf-8";
            }
        }
    }
}
