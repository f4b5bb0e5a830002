/// <summary>
/// SocialFriend with a read-only numeric Id assigned once in the constructor.
/// </summary>
public class VkFriend : SocialFriend 
{
    public readonly ulong Id = 0;
    
    public VkFriend(string _Name, ulong _Id, string _PictureUrl, bool _InstalledApp = false) : base(_Name, _PictureUrl, _InstalledApp)
    {
        Id = _Id;
    }
}
