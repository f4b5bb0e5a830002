using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using hater;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The UI framework's building blocks as the screens use them: remote images through the atlas
    /// manager, the disk cache and the runtime atlas, the rectangle packer the atlas
    /// rests on, the HTML DOM, the top banner, the battery warning and the text
    /// page of dialogs. A 1280x720 screen is mapped one to one onto world units; images are
    /// served by a local HTTP server on 127.0.0.1.
    /// </summary>
    public class UiFrameworkTests : IDisposable
    {
        private readonly UiScene m_Ui;

        public UiFrameworkTests()
        {
            // Other test classes may have destroyed the atlas singleton.
            if (AtlasManager.instance == null)
                PluginUtility.CreateSinglton<AtlasManager>();
            m_Ui = new UiScene(_RemoveRoot: true);
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            m_Ui.Dispose();
        }

        /// <summary>
        /// Serves PNG headers of the given sizes (all the engine decodes) under /name.png.
        /// </summary>
        private sealed class ImageServer : IDisposable
        {
            private readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>();
            private readonly WebHost m_Host;

            public ImageServer()
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                m_Host = new WebHost("http://127.0.0.1:" + Port + "/", _Path =>
                {
                    byte[] data;
                    lock (m_Files)
                        m_Files.TryGetValue(_Path, out data);
                    return data;
                });
            }

            public int Port { get; private set; }

            public int Requests => m_Host.Count("/");

            public string Add(string _Name, int _Width, int _Height)
            {
                byte[] png = new byte[45];
                byte[] header = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
                Array.Copy(header, png, header.Length);
                WriteInt(png, 16, _Width);
                WriteInt(png, 20, _Height);
                png[24] = 8;
                png[25] = 6;
                byte[] end = { 0, 0, 0, 0, (byte)'I', (byte)'E', (byte)'N', (byte)'D' };
                Array.Copy(end, 0, png, 33, end.Length);
                lock (m_Files)
                    m_Files["/" + _Name + ".png"] = png;
                return "http://127.0.0.1:" + Port + "/" + _Name + ".png";
            }

            private static void WriteInt(byte[] _Data, int _Offset, int _Value)
            {
                _Data[_Offset] = (byte)(_Value >> 24);
                _Data[_Offset + 1] = (byte)(_Value >> 16);
                _Data[_Offset + 2] = (byte)(_Value >> 8);
                _Data[_Offset + 3] = (byte)_Value;
            }

            public void Dispose()
            {
                m_Host.Dispose();
            }
        }

        private UIImage WebImage(string _Url, out UIAtlasRect _Sprite)
        {
            UIStyle style = AtlasManager.instance.PrefetchGenericImage(_Url, false, false, int.MaxValue, true, true);
            UIImage image = UIImage.Create(m_Ui.Root, "web", new Rect(0f, 0f, 100f, 100f), style);
            _Sprite = AtlasManager.instance.GetLoadedSprite(null, style.StateNormal.SpriteRequest);
            return image;
        }

        [Fact]
        public void RemoteImageIsCachedOnDiskAndComesBackFromTheCacheWithoutTheServer()
        {
            string url;
            UIAtlasRect sprite;
            using (ImageServer server = new ImageServer())
            {
                url = server.Add("cached_" + Guid.NewGuid().ToString("N"), 64, 32);
                UIImage image = WebImage(url, out sprite);
                Assert.True(TestHost.RunUntil(() => image.ImageIsValid));
                Assert.Equal(1, server.Requests);
                Assert.Equal(64f, sprite.PixelSize.width);
            }
            // The cache writer runs in the background; the key is the URL's hash (no data hash).
            Assert.True(TestHost.RunUntil(() => CacheManager.GetCachedFileUrl(url.GetHashCode().ToString()) != null));
            Assert.True(System.IO.File.Exists(CacheManager.GetCachedFileUrl(url.GetHashCode().ToString())));

            // Dropping the atlases makes the manager load the image again: the server is gone, so
            // only the disk cache can bring it back.
            UIRuntimeAtlas.DefragmentateAtlases(true);
            Assert.False(sprite.Valid);
            Assert.True(TestHost.RunUntil(() => sprite.Valid));
        }

        [Fact]
        public void AtlasPacksImagesApartGrowsAndDefragmentsToTheImagesStillShown()
        {
            UIRuntimeAtlas.DefragmentateAtlases(true);
            using (ImageServer server = new ImageServer())
            {
                UIAtlasRect first, second;
                UIImage a = WebImage(server.Add("a_" + Guid.NewGuid().ToString("N"), 300, 300), out first);
                UIImage b = WebImage(server.Add("b_" + Guid.NewGuid().ToString("N"), 300, 300), out second);
                Assert.True(TestHost.RunUntil(() => a.ImageIsValid && b.ImageIsValid));

                // One atlas page that grew from 512 to 1024 to hold both, without overlap.
                Assert.Same(first.Atlas, second.Atlas);
                Assert.Equal(1024 * 1024 * 4, AtlasManager.instance.TotalAtlasSize);
                Rect pa = first.GetPixelRect(), pb = second.GetPixelRect();
                Assert.False(pa.Overlaps(pb));
                Assert.Equal(300f, pa.width, 3);
                Assert.Equal(300f, pb.height, 3);
                Assert.True(pb.xMax <= 1024f && pb.yMax <= 1024f && pa.xMax <= 1024f && pa.yMax <= 1024f);

                // Once the first image is gone, defragmentation packs only the second, anew.
                a.Remove();
                UIRuntimeAtlas.DefragmentateAtlases(true);
                Assert.True(TestHost.RunUntil(() => b.ImageIsValid));
                Assert.False(first.Valid);
                Assert.Equal(512 * 512 * 4, AtlasManager.instance.TotalAtlasSize);
                b.Remove();
            }
        }

        [Fact]
        public void PackerNeverOverlapsReusesFreedRoomAndKeepsPlacesWhenGrown()
        {
            RectanglePacker packer = AtlasManager.instance.CrtRectanglePacker(100, 100, new ArevaloRectanglePacker(100, 100));
            List<Rect> placed = new List<Rect>();
            Point place;
            int firstId = 0;
            for (int i = 0; i < 4; ++i)
            {
                Assert.True(packer.TryPack(50, 50, out place));
                if (i == 0)
                    firstId = place.RectId;
                Rect rect = new Rect(place.X, place.Y, 50, 50);
                placed.ForEach(_Other => Assert.False(_Other.Overlaps(rect)));
                placed.Add(rect);
            }
            // Full: nothing more fits until a rectangle is freed, and then exactly into its place.
            Assert.False(packer.TryPack(10, 10, out place));
            packer.RemoveRect(firstId);
            Assert.True(packer.TryPack(50, 50, out place));
            Assert.Equal(placed[0], new Rect(place.X, place.Y, 50, 50));

            // A grown packer keeps every rectangle and fills the new area.
            RectanglePacker grown = AtlasManager.instance.CrtRectanglePacker(200, 200, packer);
            for (int i = 0; i < 3; ++i)
            {
                Assert.True(grown.TryPack(100, 100, out place));
                Assert.True(place.X >= 100 || place.Y >= 100);
            }
            Assert.False(grown.TryPack(1, 1, out place));
        }

        [Fact]
        public void HtmlPageParsesIntoNodesAndABodylessPageIsAnError()
        {
            UINode page = UINode.Create(m_Ui.Root, "page", new Rect(0f, 0f, 600f, 400f));
            UIHtml.DOM dom = UIHtml.DOM.Create(page, "<html><body><hr/><div><hr/><hr/></div></body></html>");
            bool resized = false;
            dom.OnSizeChanged += () => resized = true;
            dom.StartCoroutine(dom.ParseCoroutine(page));
            Assert.True(TestHost.RunUntil(() => resized));
            Assert.Equal(UIHtml.DOM.ERROR.NONE, dom.Error);
            Assert.NotEmpty(dom.GetChilds());
            Assert.True(dom.RectInLCS.height > 0f);

            // A link wrapped over two lines is split there, and a blank link is no error.
            m_Ui.RenderObject.GetComponent<UIRender>().Init();
            UINode narrow = UINode.Create(m_Ui.Root, "narrow", new Rect(0f, 0f, 120f, 400f));
            UIHtml.DOM links = UIHtml.DOM.Create(narrow, "<html><body><p>Read the <a href='a'>rules of</a> the game<a href='b'> </a></p></body></html>");
            resized = false;
            links.OnSizeChanged += () => resized = true;
            links.StartCoroutine(links.ParseCoroutine(narrow));
            Assert.True(TestHost.RunUntil(() => resized));
            List<string> linkTexts = new List<string>();
            foreach (UIButton link in links.GetComponentsInChildren<UIButton>(true))
                linkTexts.Add(link.Text);
            Assert.Equal(new[] { "rules", "of" }, linkTexts);

            UIHtml.DOM broken = UIHtml.DOM.Create(page, "<html><div><hr/></div></html>");
            broken.StartCoroutine(broken.ParseCoroutine(page));
            Assert.True(TestHost.RunUntil(() => broken.Error == UIHtml.DOM.ERROR.PARSE_ERROR, 20));
        }

        [Fact]
        public void TopBannersShowOneAtATimeAndLeaveAfterTheirLifetime()
        {
            UINotification.Reset();
            UINode first = UINotification.Show("first");
            UINode second = UINotification.Show("second");
            TestHost.RunUntil(() => false, 15, 0.1f);
            // The first slides into view; the second waits above the screen.
            Assert.True(first.Offset.y > -1f);
            Assert.True(second.Offset.y < -100f);

            // Its lifetime (5 s) and the slide out (2 s) later it is gone and the second comes.
            Assert.True(TestHost.RunUntil(() => first.IsNULL(), 100, 0.1f));
            Assert.True(second.IsNotNULL());
            Assert.True(TestHost.RunUntil(() => second.Offset.y > -1f, 30, 0.1f));
            UINotification.Reset();
        }

        [Fact]
        public void BatteryWarningBlinksAndIgnoresTouches()
        {
            UIBatteryWarning warning = UIBatteryWarning.Instantiate(true);
            Assert.True(warning.IgnoreEvents);
            List<float> alphas = new List<float>();
            for (int frame = 0; frame < 50; ++frame)
            {
                PlayerLoop.Frame(0.05f);
                alphas.Add(warning.Alpha);
            }
            Assert.Contains(1f, alphas);
            Assert.Contains(0f, alphas);
            warning.Remove();
        }

        [Fact]
        public void TextPageStacksTitleTextAndCentredButtonsAndFitsItsHeight()
        {
            int pressed = 0, closed = 0;
            UIContentButton[] buttons =
            {
                new UIContentButton { Text = "Yes", Delegate = () => pressed++ },
                new UIContentButton { Text = "No" }
            };
            UITextPage page = UITextPage.Create(m_Ui.Root, "page", new Rect(0f, 0f, 740f, 100f), UIContentStyle.Modal, "Title", "Text", buttons, () => closed++);

            List<UIButton> row = page.GetChilds().FindAll(_Node => _Node is UIButton).ConvertAll(_Node => (UIButton)_Node);
            Assert.Equal(2, row.Count);
            // The row is centred: equal margins left of the first and right of the last button.
            Assert.Equal(row[0].Rect.xMin, 740f - row[1].Rect.xMax, 3);
            Assert.Equal(row[0].Rect.y, row[1].Rect.y, 3);
            Assert.True(row[0].Rect.xMax <= row[1].Rect.xMin);
            // The page ends below the buttons.
            Assert.True(page.RectInLCS.height >= row[0].Rect.yMax);
            Assert.True(page.RectInLCS.height > 100f);
        }

        private sealed class CountingView : MultiviewNode
        {
            public int Enabled, Disabled;

            protected override void OnEnableView() { Enabled++; }

            protected override void OnDisableView() { Disabled++; }
        }

        [Fact]
        public void MultiviewSlotsHoldOneViewAndShowOnlyTheCurrentOne()
        {
            // Views live in slot cells; switching hides the old view and shows the new one.
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            List<MultiviewSlot> changes = new List<MultiviewSlot>();
            Action<MultiviewSlot> handler = changes.Add;
            manager.OnMultiviewChanged += handler;
            try
            {
                manager.DetachAllViews();
                CountingView left = UITools.CreateObject<CountingView>(null, "left");
                CountingView right = UITools.CreateObject<CountingView>(null, "right");
                manager.AttachViewToSlot(MultiviewSlot.TopLeft, left);
                manager.AttachViewToSlot(MultiviewSlot.TopRight, right);
                manager.SwitchToView(MultiviewSlot.TopLeft);
                Assert.Equal(MultiviewSlot.TopLeft, left.Slot);
                Assert.Same(left, manager.CurrentView);
                Assert.Equal(MultiviewSlot.TopRight, manager.GetSlotByView(right));
                Assert.True(left.Shown);
                Assert.False(right.Shown);

                manager.SwitchToView(MultiviewSlot.TopRight);
                Assert.Equal(new[] { MultiviewSlot.TopLeft, MultiviewSlot.TopRight }, changes.ToArray());
                Assert.Equal(1, left.Disabled);
                Assert.Equal(1, right.Enabled);

                // A new view in a taken slot pushes the old one out of the tree.
                CountingView other = UITools.CreateObject<CountingView>(null, "other");
                manager.AttachViewToSlot(MultiviewSlot.TopRight, other);
                Assert.Equal(MultiviewSlot.None, right.Slot);
                Assert.True(right.Parent.IsNULL());
                Assert.Equal(2, right.Enabled + right.Disabled);
                Assert.True(other.Shown);
            }
            finally
            {
                manager.OnMultiviewChanged -= handler;
                manager.DetachAllViews();
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }
    }
}
