using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Set-up the test classes share: the frame pump, the repository's files and the game server's
    /// port from the settings.
    /// </summary>
    internal static class TestHost
    {
        /// <summary>
        /// Each run of the suite starts on a new device: its own empty folder for prefs, caches and files.
        /// </summary>
        [ModuleInitializer]
        internal static void StartOnANewDevice()
        {
            Environment.SetEnvironmentVariable("UNITY_DEVICE_ROOT", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Runs frames of _DeltaTime until _Done holds, at most _Frames of them; tells whether it holds.
        /// </summary>
        public static bool RunUntil(Func<bool> _Done, int _Frames = 300, float _DeltaTime = 0.02f)
        {
            for (int frame = 0; frame < _Frames && !_Done(); ++frame)
            {
                PlayerLoop.Frame(_DeltaTime);
                Thread.Sleep(5);
            }
            return _Done();
        }

        /// <summary>
        /// The repository: the folder above this source file's (builds may live outside the tree).
        /// </summary>
        public static string RepositoryRoot([CallerFilePath] string _SourceFile = null)
        {
            return Path.GetDirectoryName(Path.GetDirectoryName(_SourceFile));
        }

        /// <summary>The port of the game server the settings name (AppConfig.CM4_SERVER_HOST).</summary>
        public static int GameServerPort
        {
            get { return int.Parse(AppConfig.CM4_SERVER_HOST.Substring(AppConfig.CM4_SERVER_HOST.LastIndexOf(':') + 1)); }
        }

        /// <summary>The stand-in server's reply file, read once (callers copy what they change).</summary>
        private static readonly Lazy<XElement> s_StandInReplies = new Lazy<XElement>(() =>
            XDocument.Load(Path.Combine(RepositoryRoot(), "stubs", "GameServer", "replies", "default.xml")).Root);

        /// <summary>
        /// The stand-in server's first reply document to _Verb (stubs/GameServer/replies/default.xml),
        /// as one line answering request _X.
        /// </summary>
        public static string StandInReply(string _Verb, object _X)
        {
            XElement command = s_StandInReplies.Value.Elements("COMMAND").First(c => (string)c.Attribute("VERB") == _Verb);
            XElement reply = new XElement(command.Element("REPLY").Element("R"));
            reply.Element("R").SetAttributeValue("X", _X);
            return reply.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Whether some text node shows exactly _Text.</summary>
        public static bool Shows(string _Text)
        {
            return UnityEngine.Object.FindObjectsOfType<UIText>().Any(_Node => _Node.Text == _Text);
        }

        /// <summary>The first scene's event manager (internal to the game's code).</summary>
        public static readonly Type EventManagerType = typeof(GameManager).Assembly.GetType("EventManager", true);

        /// <summary>
        /// A new object with the event manager on it, on an empty events history (an earlier test
        /// may have kept events in the device's history files); the caller destroys it.
        /// </summary>
        public static GameObject NewEventManager()
        {
            foreach (string file in Directory.Exists(Application.persistentDataPath) ? Directory.GetFiles(Application.persistentDataPath, "event_*.xml", SearchOption.AllDirectories) : new string[0])
                File.Delete(file);
            GameObject events = new GameObject("EventManager");
            events.AddComponent(EventManagerType);
            return events;
        }

        /// <summary>
        /// The managers a start creates, made anew: an earlier test's may hold its friends or a
        /// refresh left unanswered (FriendManager), web requests still running (HttpManager), and
        /// the first scene's UIPool fills a static pool only once.
        /// </summary>
        public static void NewSingletons()
        {
            UnityEngine.Object.DestroyImmediate(FriendManager.instance.gameObject);
            PluginUtility.CreateSinglton<FriendManager>();
            UnityEngine.Object.DestroyImmediate(HttpManager.instance.gameObject);
            PluginUtility.CreateSinglton<HttpManager>();
            ((System.Collections.IDictionary)typeof(UIPool).GetField("m_Pool", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        }

        /// <summary>
        /// The multiview manager, initialised; _Created tells whether this call made it (the caller
        /// then destroys it).
        /// </summary>
        public static MultiviewManager OpenMultiviewManager(out bool _Created)
        {
            _Created = MultiviewManager.instance == null;
            MultiviewManager manager = _Created ? UITools.CreateObject<MultiviewManager>(null, "multiview") : MultiviewManager.instance;
            if (manager.LockButton == null)
                manager.Init();
            return manager;
        }
    }

    /// <summary>
    /// A 1280x720 screen whose UI camera maps screen pixels one to one onto world units (so a node
    /// rect is also the screen rect it covers), the UI render and a root node registered as a group.
    /// The caller runs the first frame once its own set-up is done.
    /// </summary>
    internal sealed class UiScene : IDisposable
    {
        public readonly GameObject CameraObject = new GameObject("ui_camera");
        public readonly GameObject RenderObject = new GameObject("ui_render");
        public readonly UINode Root;
        private readonly bool m_RemoveRoot;
        private readonly List<GameObject> m_Objects = new List<GameObject>();

        /// <summary>
        /// With _RemoveRoot the root is removed at the end; else the tree is switched off rather than
        /// destroyed, so no node's OnDestroy reaches the game's managers (GameManager, AtlasManager).
        /// </summary>
        public UiScene(bool _RemoveRoot = false)
        {
            m_RemoveRoot = _RemoveRoot;
            Screen.width = 1280;
            Screen.height = 720;
            Camera camera = CameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 360f;
            CameraObject.transform.position = new Vector3(640f, 360f, -10f);
            CameraObject.AddComponent<UICamera>();
            RenderObject.AddComponent<UIRender>();
            Root = UITools.CreateObject<UINode>(null, "root");
            UIRender.RegisterGroup(Root, UICamera.viewPort, UIPriority.Normal);
        }

        /// <summary>The components of type T under the root, inactive ones too.</summary>
        public T[] Find<T>() where T : Component
        {
            return Root.GetComponentsInChildren<T>(true);
        }

        /// <summary>A scene object the test needs beside the UI, destroyed with the scene.</summary>
        public GameObject Add(GameObject _Object)
        {
            m_Objects.Add(_Object);
            return _Object;
        }

        public GameObject Add(string _Name)
        {
            return Add(new GameObject(_Name));
        }

        public void Dispose()
        {
            foreach (GameObject go in m_Objects)
                GameObject.DestroyImmediate(go);
            UIRender.UnregisterGroup(Root);
            if (m_RemoveRoot)
                Root.Remove();
            else
                Root.gameObject.SetActive(false);
            GameObject.DestroyImmediate(RenderObject);
            GameObject.DestroyImmediate(CameraObject);
            PlayerLoop.Frame(0.02f);
        }
    }

    /// <summary>
    /// The game server on the settings' port: connects the game client to itself, reads the
    /// client's command lines and writes reply documents, one a line.
    /// </summary>
    internal sealed class FakeGameServer : IDisposable
    {
        private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, TestHost.GameServerPort);
        private StreamReader m_Reader;
        private StreamWriter m_Writer;

        /// <summary>The client's link; closing it loses the link.</summary>
        public TcpClient Peer { get; private set; }

        /// <summary>Without _Connect it only listens, for a game that connects by itself (Accept).</summary>
        public FakeGameServer(bool _Connect = true)
        {
            m_Listener.Start();
            if (GameClient.instance == null)
                new GameObject("GameClient").AddComponent<GameClient>();
            if (_Connect)
                Connect();
        }

        /// <summary>Connects the game client (again) and takes its link.</summary>
        public void Connect()
        {
            GameClient.instance.Connect(true);
            Task<TcpClient> accept = m_Listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(5000), "GameClient did not connect");
            Take(accept.Result).ReceiveTimeout = 5000;
            Assert.True(TestHost.RunUntil(() => GameClient.instance.IsConnected));
        }

        /// <summary>Takes the link the game opened by itself; false while there is none.</summary>
        public bool Accept()
        {
            if (!m_Listener.Pending())
                return false;
            Take(m_Listener.AcceptTcpClient());
            return true;
        }

        private TcpClient Take(TcpClient _Peer)
        {
            Peer?.Close();
            Peer = _Peer;
            m_Reader = new StreamReader(Peer.GetStream(), new UTF8Encoding(false));
            m_Writer = new StreamWriter(Peer.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
            return Peer;
        }

        /// <summary>The next command without its -x (null once the link ends); the request number goes to _X.</summary>
        public string Next(out string _X)
        {
            string line = m_Reader.ReadLine();
            int x = line?.LastIndexOf(" -x", StringComparison.Ordinal) ?? -1;
            _X = x < 0 ? null : line.Substring(x + 3);
            return x < 0 ? line : line.Substring(0, x);
        }

        /// <summary>
        /// The next command of verb _Verb (others, e.g. from tables left by other tests, are
        /// skipped), without its -x; the request number goes to _X.
        /// </summary>
        public string Next(string _Verb, out string _X)
        {
            string command;
            do
            {
                command = Next(out _X);
            }
            while (command.Split(' ')[0] != _Verb);
            return command;
        }

        /// <summary>Answers request _X with the stand-in server's first reply to _Verb.</summary>
        public void Answer(string _X, string _Verb)
        {
            Send(TestHost.StandInReply(_Verb, _X));
        }

        /// <summary>
        /// Answers the next command, if it is a request, with the stand-in server's reply to its
        /// verb, the reply's {c} placeholders filled from the command's -c arguments; returns the
        /// command without its -x.
        /// </summary>
        public string AnswerNext()
        {
            string x;
            string command = Next(out x);
            if (x == null)
                return command;
            string[] words = command.Split(' ');
            string text = TestHost.StandInReply(words[0], x);
            foreach (string arg in words.Skip(1))
                text = text.Replace("{" + arg[1] + "}", arg.Substring(2));
            Send(text);
            return command;
        }

        public void Error(string _X, string _Message)
        {
            Send(string.Format("<R><R X=\"{0}\" CODE=\"ERROR\" MSG=\"{1}\"/></R>", _X, _Message));
        }

        public void Reply(string _X, string _Code, string _Payload = "")
        {
            Send(string.Format("<R><R X=\"{0}\" CODE=\"{1}\"/><P>{2}</P></R>", _X, _Code, _Payload));
        }

        /// <summary>Writes a document (a reply or a push such as a desk event) to the client and runs a few frames.</summary>
        public void Send(string _Document)
        {
            Write(_Document);
            Thread.Sleep(50);
            TestHost.RunUntil(() => false, 5);
        }

        /// <summary>Writes a document to the client, from any thread.</summary>
        public void Write(string _Document)
        {
            lock (m_Writer) m_Writer.WriteLine(_Document);
        }

        public void Dispose()
        {
            GameClient.instance.Disconnect(false);
            Peer?.Close();
            m_Listener.Stop();
        }
    }

    /// <summary>
    /// A web host under _Prefix (e.g. the automation host on 127.0.0.1:8080) that records each
    /// request's path with query and body and answers _Answer(path) (a null text as empty, null
    /// bytes with 404).
    /// </summary>
    internal sealed class WebHost : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> Bodies = new List<string>();

        /// <summary>
        /// The rest of port 8080 (e.g. the game's metrics) is answered 404 here: HttpListener's own
        /// 404 for a path outside every prefix, beside a host's request, at times closes that
        /// request's reply empty (no marker header) before the host answers it.
        /// </summary>
        static WebHost()
        {
            new WebHost("http://127.0.0.1:8080/", _Path => (byte[])null);
        }

        public WebHost(string _Prefix, Func<string, string> _Answer, int _StatusCode = 200)
            : this(_Prefix, _Path => Encoding.UTF8.GetBytes(_Answer(_Path) ?? string.Empty), _StatusCode)
        {
        }

        public WebHost(string _Prefix, Func<string, byte[]> _Answer, int _StatusCode = 200)
        {
            m_Listener.Prefixes.Add(_Prefix);
            StartWhenFree();
            Task.Run(() =>
            {
                while (m_Listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = m_Listener.GetContext(); } catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string path = context.Request.Url.PathAndQuery;
                    lock (Requests) { Requests.Add(path); Bodies.Add(body); }
                    byte[] reply = _Answer(path);
                    context.Response.StatusCode = reply != null ? _StatusCode : 404;
                    // HttpManager takes a direct reply only with the game host's marker header.
                    context.Response.AddHeader("P-Magic-Token", "i-am-here");
                    if (reply != null)
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            });
        }

        /// <summary>The automation host (127.0.0.1:8080/poker/automation/) answering _Reply to every request.</summary>
        public static WebHost Automation(string _Reply)
        {
            return new WebHost("http://127.0.0.1:8080/poker/automation/", _Path => _Reply);
        }

        /// <summary>How many requests so far had _Path in their path or query.</summary>
        public int Count(string _Path)
        {
            lock (Requests) return Requests.Count(r => r.Contains(_Path));
        }

        /// <summary>
        /// Another host may serve the same prefix for a moment (e.g. one left by a test that just
        /// ended): wait until it is free.
        /// </summary>
        private void StartWhenFree()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    m_Listener.Start();
                    return;
                }
                catch (HttpListenerException) when (attempt < 200)
                {
                    Thread.Sleep(50);
                }
            }
        }

        public void Dispose() => m_Listener.Stop();
    }
}
