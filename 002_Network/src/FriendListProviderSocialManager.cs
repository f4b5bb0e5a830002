/*
 * Adds friend-list helpers and a local record of invited friends to a social manager, and leaves
 * the network calls to subclasses. GetFriendsNotEmpty and GetFriendsWithoutApp wrap the abstract
 * GetFriends and turn an empty result into a failure with a localized message. The invite record
 * maps a friend id to the time that friend's invite expires. LoadInvitedFriendsCache fills it from
 * player prefs, FriendIsInvited reads it and AddInvitedFriendToCache adds to it and saves it, all
 * keyed through the overridable GetSocialFriendId.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using Promises;

public abstract class FriendListProviderSocialManager : SocialManager, IFriendsInviter, IFriendListProvider
{
    public virtual int? InviteLimit
    {
        get { return null; }
    }

    public virtual bool CanGetFriends
    {
        get { return true; }
    }

    /// <summary>
    /// Putting the account ID in the key keeps each account's invite record apart in player prefs.
    /// </summary>
    public virtual string InvitedFriendsKey
    {
        get { return "INVITED_FRIENDS_" + Account.instance.ID; }
    }

    /// <summary>
    /// Maps a friend id to its invite expiry time. It stays null until it is loaded or first
    /// written, and FriendIsInvited treats null as no invites at all.
    /// </summary>
    private Dictionary<string, DateTime> m_InvitedFriends;

    public Deferred<List<SocialFriend>> GetFriendsNotEmpty()
    {
        // The list is captured in OnSuccess so that the Then step can check whether it is empty.
        List<SocialFriend> friends = null;
        return GetFriends().OnSuccess(a => friends = a).Then(a =>
                    {
                        var d = new Deferred<List<SocialFriend>>();
                        if (friends.Any())
                        {
                            d.Success(friends);
                        }
                        else
                        {
                            d.Fail(Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS_NO_FRIENDS"), SocialName));
                        }
                        return d;
                    });
    }

    public Deferred<List<SocialFriend>> GetFriendsWithoutApp()
    {
        List<SocialFriend> friends = null;
        // This builds on GetFriendsNotEmpty, so an empty list fails with the no-friends message
        // before any filtering. A non-empty list in which everyone already has the app fails with
        // the installed message.
        return GetFriendsNotEmpty().OnSuccess(a => friends = a).Then(a =>
                    {
                        var d = new Deferred<List<SocialFriend>>();
                        friends = friends.Where(f => !f.InstalledApp).ToList();
                        if (friends.Any())
                        {
                            d.Success(friends);
                        }
                        else
                        {                            
                            d.Fail(Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS_INVITE_INSTALLED"), SocialName, AppConfig.LOCALIZED_TITLE_NAME));
                        }
                        return d;
                    });
    }

    public virtual void LoadInvitedFriendsCache()
    {
        string json = PlayerPrefsController.GetString(InvitedFriendsKey, string.Empty);
        // With nothing stored, the in-memory record is left as it is.
        if (string.IsNullOrEmpty(json)) return;

        object data = MiniJSON.Deserialize(json);
        var friendList = data as Dictionary<string, object>;
        if (friendList != null)
        {
            if (m_InvitedFriends == null)
                m_InvitedFriends = new Dictionary<string, DateTime>();
            else
                m_InvitedFriends.Clear();
            foreach (var kvpFriend in friendList)
            {
                DateTime cacheTime;
                string id = kvpFriend.Key;
                // An unparsable time leaves cacheTime at DateTime.MinValue, which fails the check
                // below, so such entries are dropped along with expired ones.
                DateTime.TryParse(kvpFriend.Value.ToString(), out cacheTime);
                if (cacheTime > HWUtils.getTime())
                {
                    m_InvitedFriends.Add(id, cacheTime);
                }
            }
        }
        else
        {
            // When the stored text is not a JSON object, the existing in-memory record is left
            // untouched.
            Print.LogError("Cannot deserialize friends cache");            
        }
    }

    public virtual bool FriendIsInvited(SocialFriend _Friend)
    {
        if (m_InvitedFriends == null)
            return false;

        DateTime cacheTime;
        string id = GetSocialFriendId(_Friend);
        if (m_InvitedFriends.TryGetValue(id, out cacheTime))
        {
            // Expired entries are removed here, on lookup, rather than on any timer.
            if (cacheTime > HWUtils.getTime())
                return true;
            m_InvitedFriends.Remove(id);
            return false;
        }
        return false;
    }

    public virtual void AddInvitedFriendToCache(SocialFriend _Friend)
    {
        if (m_InvitedFriends == null)
            m_InvitedFriends = new Dictionary<string, DateTime>();

        string id = GetSocialFriendId(_Friend);
        if (id.Equals(string.Empty))
            return;
                
        // A friend who is already recorded keeps their first expiry, so re-inviting does not
        // extend it. With SocialInviteTimeout at 3600, an invite made now expires one hour later.
        if (!m_InvitedFriends.ContainsKey(id))
            m_InvitedFriends.Add(id, HWUtils.getTime().AddSeconds(RemoteConfig.SocialInviteTimeout));

        if (m_InvitedFriends == null || m_InvitedFriends.Count == 0)
            return;

        // The whole record is rewritten to player prefs on every add and saved straight away.
        PlayerPrefsController.SetString(InvitedFriendsKey, MiniJSON.Serialize(m_InvitedFriends));
        PlayerPrefsController.Save();
    }
    /// <summary>
    /// By default the picture URL serves as the friend id. An empty id is skipped when adding.
    /// </summary>
    protected virtual string GetSocialFriendId(SocialFriend _Friend)
    {
        return _Friend.PictureUrl;
    }   

    #region IFriendsInviter
    public abstract Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null);

    public abstract UIStyle InviteFriendsIcon
    {
        get;
    }

    public abstract UIStyle InviteFriendsStyle
    {
        get;
    }

    public abstract string InviteFriendsLabel
    {
        get;
    }

    #endregion

    #region IFriendListProvider

    public abstract Deferred<List<SocialFriend>> GetFriends();

    #endregion

    #region SocialManager

    public abstract Promise DoInit();

    #endregion
}
