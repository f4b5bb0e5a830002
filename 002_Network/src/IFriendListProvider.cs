using System.Collections.Generic;

using Promises;

/// <summary>
/// A social network that can list the player's friends there.
/// </summary>
public interface IFriendListProvider
{
    Deferred<List<SocialFriend>> GetFriends();
}
