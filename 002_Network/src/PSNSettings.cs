using System.Xml.Linq;

/// <summary>
/// The PlayStation Network settings of a build that logs in through PSN (&lt;PSN_SETTINGS
/// CLIENT_ID=".."/&gt;); a project without the element has none.
/// </summary>
public class PSNSettings
{
    public string ClientID { get; private set; }

    public static PSNSettings Parse(XElement _Node)
    {
        if (_Node == null)
        {
            return null;
        }
        return new PSNSettings() { ClientID = _Node.GetStrAttr("CLIENT_ID") };
    }
}
