using System.Collections.Generic;

using Promises;

/// <summary>
/// A social network that can invite friends into the game: the invite call and the look of its
/// invite button (label, icon, button style).
/// </summary>
public interface IFriendsInviter
{
    /// <summary>
    /// Sends the invite text (_Redeem carries the redeem code) to _Friends, or lets the network
    /// choose them when null.
    /// </summary>
    Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null);

    UIStyle InviteFriendsIcon { get; }

    UIStyle InviteFriendsStyle { get; }

    string InviteFriendsLabel { get; }
}
