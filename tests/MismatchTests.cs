using System.Xml.Linq;
using Network.Packets;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rules of first-commit jobs that rest on mended mismatches: the online-count request (its base
    /// call named a parameter Packet does not have) and the atlas file suffixes (UISuffix had no
    /// file-name form).
    /// </summary>
    public class MismatchTests
    {
        [Fact]
        public void OnlineCountIsARequestAndHandsOnTheCount()
        {
            int count = -1;
            OnlineCount packet = new OnlineCount(_Count => count = _Count);

            // Only a request carries the -x id the reply is matched back by.
            Assert.True(packet.IsRequest);
            Assert.EndsWith(" -x" + packet.ID, packet.Data);

            packet.ResponseParser(XDocument.Parse("<R><R CODE=\"OK\"/><P><ONLINECOUNT VALUE=\"42\"/></P></R>"));
            packet.Resolved = true;
            packet.ResponseHandler();

            Assert.Equal(42, count);
        }

        [Fact]
        public void AtlasFileSuffixesRoundTrip()
        {
            string name;
            UISuffixSet parsed = new UISuffixSet("Atlases/Menu_Background_Spot@retina@VIP.png", out name);

            Assert.Equal("menu_background_spot", name);
            Assert.True(parsed.HasRetina);
            Assert.True(parsed.HasVIP);
            Assert.False(parsed.HasHD);
            // The set writes its flags back in enum order, as AbstractAtlasManager appends them to
            // the resource name.
            Assert.Equal("@hd@retina@vip", new UISuffixSet(UISuffix.HD | UISuffix.Retina | UISuffix.VIP).ToString());
            Assert.Equal(string.Empty, new UISuffixSet(UISuffix.None).ToString());
        }
    }
}
