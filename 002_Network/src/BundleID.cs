/*
 * Holds an app's bundle identifier along with its display and localization names, parsed from XML
 * attributes. Equality against strings is case-insensitive and also accepts the identifier's
 * ".dev" tester form.
 */
using System.Xml.Linq;

public class BundleID
{
	public BundleID(string _BundleID, string _DisplayName, string _TitleName)
	{
		ID = _BundleID;
		DisplayName = _DisplayName;
		TitleName = _TitleName;
	}

	/// <summary>
	/// Ид приложения
	/// </summary>
	public string ID { get; private set; }
	/// <summary>
	/// Имя отображаемое на устройстве
	/// </summary>
	public string DisplayName { get; private set; }
	/// <summary>
	/// Имя для локализации в лунже
	/// </summary>
	public string TitleName { get; private set; }

	public override bool Equals(object _Obj)
	{
		if(_Obj is BundleID)
		{
			// Compares through the string operator on the other object's ID, so letter case and
			// the dev suffix are tolerated here too.
			return this == ((BundleID)_Obj).ID;
		}
		if(_Obj is string)
		{
			return this == _Obj as string;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return ID.GetHashCode();
	}

	public static string GetTesterBundleID(string _BundleID)
	{
		return _BundleID + ".dev";
	}

	public static string GetTesterProductName(string _ProductName)
	{
		return "DEV" + _ProductName;
	}

	public static BundleID Parse(XElement _Node)
	{
		return new BundleID(_Node.GetStrAttr("BUNDLE_ID"), _Node.GetStrAttr("BUNDLE_DISPLAY_NAME"), _Node.GetStrAttr("BUNDLE_TITLE_NAME"));
	}

	public static bool operator ==(BundleID _B0, string _B1)
	{
		// For example, ID "com.x" equals "COM.X" and "com.x.dev", but not "com.x.dev2".
		return string.Compare(_B0.ID, _B1, System.StringComparison.OrdinalIgnoreCase) == 0 ||
			   string.Compare(GetTesterBundleID(_B0.ID), _B1, System.StringComparison.OrdinalIgnoreCase) == 0;
	}
	public static bool operator !=(BundleID _B0, string _B1)
	{
		return !(_B0 == _B1);
	}
}
