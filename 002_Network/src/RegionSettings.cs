/*
 * Builds region settings from an XML node. A missing node gives the Default type; otherwise the
 * TYPE attribute is read, with Default as its fallback. The accept and back keys are fixed.
 */
using UnityEngine;
using System.Xml.Linq;

public class RegionSettings
{
    public RegionSettings ()
    {
    }
    public RegionSettingsType Type { get; private set; }
	public KeyCode AcceptButton { get { return KeyCode.Return;           } }
	public KeyCode BackButton   { get { return KeyCode.Escape;           } }

	public static RegionSettings Parse(XElement _Node)
	{
		if (_Node == null)
		{
			return new RegionSettings()
			{
				Type = RegionSettingsType.Default
			};
		}

		RegionSettings result = new RegionSettings();
		{
			result.Type = _Node.GetEnumAttr<RegionSettingsType>("TYPE", RegionSettingsType.Default, false);
		}

		return result;
	}

}
