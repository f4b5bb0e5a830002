using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// The A/B test groups the server put the player in. The login command names the tests this client
/// supports (-T); the login reply answers with one AB/TEST node per test the player takes part in,
/// e.g. &lt;TEST NAME="hide_signin_minibutton" VALUE="1"/&gt;.
/// </summary>
public class ABTest
{
    private const string HIDE_SIGNIN_MINIBUTTON = "hide_signin_minibutton";

    private static readonly List<string> m_SupportedTests = new List<string> { HIDE_SIGNIN_MINIBUTTON };

    /// <summary>
    /// Names of the tests this client can apply, sent with every login.
    /// </summary>
    public static List<string> SupportedTests
    {
        get { return m_SupportedTests; }
    }

    /// <summary>
    /// Static, so that Account's field initializer can use it although Account has a property
    /// named ABTest (an instance member there would be CS0236).
    /// </summary>
    public static ABTest Default
    {
        get { return new ABTest(); }
    }

    /// <summary>
    /// True when the player is in the group whose lobby hides the sign-in mini button.
    /// </summary>
    public bool HideSigninMinibutton { get; private set; }

    /// <summary>
    /// Tests the client does not know are ignored; a test without VALUE="1" leaves its default.
    /// </summary>
    public static ABTest Parse(IEnumerable<XElement> _Tests)
    {
        ABTest result = new ABTest();
        if (_Tests == null)
        {
            return result;
        }
        foreach (XElement test in _Tests)
        {
            if (test.GetStrAttr("NAME", string.Empty) == HIDE_SIGNIN_MINIBUTTON)
            {
                result.HideSigninMinibutton = test.GetBoolAttr("VALUE", false);
            }
        }
        return result;
    }
}
