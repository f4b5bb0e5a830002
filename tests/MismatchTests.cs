using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rules of first-commit jobs that rest on mended mismatches: the atlas file suffixes (UISuffix
    /// had no file-name form). The online-count request's mended base call is run by
    /// LobbyTests.OnlineCounterAsksOncePerPeriodAndShowsTheCount.
    /// </summary>
    public class MismatchTests
    {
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
