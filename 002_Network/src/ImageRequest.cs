/// <summary>
/// Holds the parameters of one image request, all fixed by the constructor except InvalidatedCache,
/// and derives ImageKey from the URL and the data hash; Image holds the style and atlas rect for a
/// displayed image together with its default style.
/// </summary>
public class ImageRequest
{
	public ImageRequest(string _Url, WebImageScale _WebImageScale, UIStyle _Style, bool _AsReadable = false, string _DataHash = null, bool _RemoteHashRequered = false, int _MaxWidth = int.MaxValue, bool _ClearUrl = false, bool _IgnorePoroxy = false)
	{
		RemoteHashRequered = _RemoteHashRequered;
		AsReadable = _AsReadable;
		MaxWidth = _MaxWidth;
		DataHash = _DataHash;
		Style = _Style;
		Url = _Url;
		WebImageScale = _WebImageScale;
		ClearUrl = _ClearUrl;
		IgnoreProxy = _IgnorePoroxy;
	}

	public bool InvalidatedCache { get; set; }
	public bool RemoteHashRequered { get; private set; }
	public bool AsReadable { get; private set; }
	public int MaxWidth { get; private set; }
	public string DataHash { get; private set; }
	public UIStyle Style { get; private set; }
	public string Url { get; private set; }
	public WebImageScale WebImageScale { get; private set; }
	public bool ClearUrl { get; private set; }
	public bool IgnoreProxy { get; private set; }

	/// <summary>
	/// Concatenates Url and DataHash with no separator, so "u" with hash "h1" gives "uh1", and a
	/// null or empty hash gives just the URL.
	/// </summary>
	public string ImageKey								// Do not change!!!
	{
	get
	{
		return Url + (string.IsNullOrEmpty(DataHash) ? string.Empty : DataHash);
	}
	}

	/// <summary>
	/// Null reference members are written as "null", so the text can be built for partly filled
	/// requests.
	/// </summary>
	public override string ToString()
	{
		string result = "{ ";

		result += "remoteHashRequired: " + RemoteHashRequered + ", ";
		result += "asReadable: " + AsReadable + ", ";
		result += "maxWidth: " + MaxWidth + ", ";
		result += "dataHash: " + (DataHash == null ? "null" : DataHash.ToString()) + ", ";
		result += "style: " + (Style == null ? "null" : Style.ToString()) + ", ";
		result += "url: " + (Url == null ? "null" : Url.ToString()) + ", ";
		result += "definition: " + WebImageScale;

		result += "ignore proxy; "+IgnoreProxy;

		result += " }";

		return result;
	}
}

public class Image
{
	public Image(UIStyle _Default)
	{
		Default = _Default;
	}

	public UIStyle Style { get; set; }
	public UIAtlasRect Sprite { get; set; }
	/// <summary>
	/// Set only by the constructor, while Style and Sprite start null until assigned.
	/// </summary>
	public UIStyle Default { get; private set; }
	public string LastCheckedDataHash { get; set; }
}
