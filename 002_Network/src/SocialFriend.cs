/// <summary>
/// Holds a friend's display name, picture URL and whether they have the app. ShortName cuts names
/// longer than 30 characters to their first 30.
/// </summary>
public class SocialFriend
{
    public readonly string Name;
    public readonly string PictureUrl;
    public bool InstalledApp;

    public SocialFriend(string _Name, string _PictureUrl, bool _InstalledApp = false)
    {
        Name = _Name;
        PictureUrl = _PictureUrl;
        InstalledApp = _InstalledApp;
    }

    public virtual string ShortName
    {
        get { return (Name.Length > 30) ? Name.Remove(30) : Name; }
    }
}
