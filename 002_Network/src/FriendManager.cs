/*
 * Keeps a local list of the player's friends in step with the server and tells listeners when it
 * changes. Initialize starts a refresh every 30 seconds and also runs one at once. Each refresh
 * sends a buddy-list request and merges the reply into the same list. Friend status pushes from
 * EventSink update entries in place between refreshes. OnUpdateList fires when friends are added
 * or removed, and OnUpdateStatus fires when a friend's Online or OnlineGID changes.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public class FriendManager : MonoBehaviour
{
	public static FriendManager instance;
	
	static FriendManager()
	{
		PluginUtility.CreateSinglton<FriendManager>();
	}
	
	public static event Action OnUpdateList;
	public static event Action<List<PlayerInfo>> OnUpdateStatus;
	
	private bool m_Updating = false;
	
	private List<PlayerInfo> m_Friends = new List<PlayerInfo>();
	
	/// <summary>
	/// Sets the static instance that other code uses to reach this component.
	/// </summary>
	void Awake()
	{
		FriendManager.instance = this;
	}
	
	public List<PlayerInfo> Friends
	{
		get
		{
			return m_Friends;
		}
	}
	
	/// <summary>
	/// Subscribes while enabled and unsubscribes in OnDisable, so a disabled manager ignores status
	/// pushes.
	/// </summary>
	void OnEnable()
	{
		EventSink.FriendStatusChanged += EventSink_FriendStatusChanged;
	}
	
	void OnDisable()
	{
		EventSink.FriendStatusChanged -= EventSink_FriendStatusChanged;
	}
	
	public void Initialize()
	{
		// Repeating refresh
		InvokeRepeating("RefreshFriendsByTime", 0, 30f);
		
		RefreshFriends(false);
	}
	
	/// <summary>
	/// Clears the list and stops the timed refresh; it does not reset m_Updating for a request
	/// still in flight.
	/// </summary>
	public void Unitialize()
	{
		m_Friends.Clear();
		
		// Repeating refresh
		CancelInvoke("RefreshFriendsByTime");
	}
	
	public PlayerInfo GetFriend(ulong _ID)
	{
		foreach (PlayerInfo friend in m_Friends)
		{
			if (friend.ID == _ID)
			{
				return friend;
			}
		}
		
		return null;
	}
	
	public bool IsFriend(ulong _ID)
	{
		foreach (PlayerInfo friend in m_Friends)
		{
			if (friend.ID == _ID)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// The m_Updating flag allows only one request at a time, and later calls return at once. Each
	/// of the three callbacks clears the flag and closes the progress screen if one was opened.
	/// </summary>
	public void RefreshFriends(bool _LockScreen)
	{
		if (m_Updating)
		{
			return;
		}
		
		if (_LockScreen)
		{
			UIProcessing.Instantiate(Language.Get("FRIENDS_UPDATE_FRIENDS_PROCESS"));
		}
		
		m_Updating = true;
		
		GameClient.instance.Send(new Network.Packets.GetBuddyList(delegate(PlayerInfo[] _Friends)
		{
			if (_LockScreen)
			{
				UIProcessing.DestroyInstance();
			}
			
			// Existing PlayerInfo objects are kept and refreshed with CopyFrom, so references held
			// elsewhere stay valid. For example, if the old list is {A online, B} and the reply is
			// {A offline, C}, A is updated and reported as a status change, B is removed and C is
			// added.
			List<PlayerInfo> oldFriends = new List<PlayerInfo>(m_Friends);
			List<PlayerInfo> removedFriends = new List<PlayerInfo>();
			
			m_Friends.Clear();
			
			bool haveChanges = false;
			List<PlayerInfo> updatedStatusFriends = new List<PlayerInfo>();
			
			foreach (PlayerInfo friend in oldFriends)
			{
				// Received entry for the same player
				PlayerInfo localFriend = Array.Find(_Friends, delegate(PlayerInfo f) { return (f.ID == friend.ID); });
				
				// Keep friends only
				if (localFriend != null)
				{
					// The friend is added before CopyFrom, but it is the same object, so listeners
					// receive the new values.
					if (localFriend.Online != friend.Online || localFriend.OnlineGID != friend.OnlineGID)
					{
						updatedStatusFriends.Add(friend);
					}
					
					friend.CopyFrom(localFriend);
					
					m_Friends.Add(friend);
					
					continue;
				}
				
				removedFriends.Add(friend);
				
				haveChanges = true;
			}
			
			// New friends
			foreach (PlayerInfo f in _Friends)
			{
				PlayerInfo friend = f;
				
				// Skips the player's own account and any ID already kept from the old list.
				if (friend.ID != Account.instance.ID && !m_Friends.Exists(delegate(PlayerInfo x) { return x.ID == friend.ID; }))
				{
					m_Friends.Add(friend);
					
					haveChanges = true;
				}
			}
			
			// Drops stored messages that have no message or that come from friends who were just
			// removed.
			EventManager.instance.RemoveMessages(delegate(MessageReceiveEventArgs m)
			{
				return m.Message == null || removedFriends.Exists(delegate(PlayerInfo f) { return f.ID == m.Message.PlayerID; });
			});
			
			// Status changes alone do not set haveChanges, so they fire only OnUpdateStatus.
			if (haveChanges)
			{
				if (OnUpdateList != null)
				{
					OnUpdateList();
				}
			}
			
			if (updatedStatusFriends.Count > 0)
			{
				if (OnUpdateStatus != null)
				{
					OnUpdateStatus(updatedStatusFriends);
				}
			}
			
			m_Updating = false;
		},
		delegate(string _Message)
		{
			if (_LockScreen)
			{
				UIProcessing.DestroyInstance();
			}
			
			m_Updating = false;
		},
		delegate()
		{
			if (_LockScreen)
			{
				UIProcessing.DestroyInstance();
			}
			
			m_Updating = false;
		}));
	}
	
	/// <summary>
	/// When the list is empty, shows a dialog whose second button opens the invite page if
	/// InviteManager.IsSupport is true and the search page otherwise.
	/// </summary>
	public bool CheckUserHasFriends()
	{
		bool hasFriend = m_Friends != null && m_Friends.Count > 0;
		
		if (!hasFriend)
			UIDialogText.Instantiate(
				UIDialogModal.DEFAULT_ID,
				Language.Get("NO_FRIENDS_DIALOG_TITLE"),
				Language.Get("NO_FRIENDS_DIALOG_MESSAGE"),
				new UIContentButton[]
				{
					new UIContentButton()
					{
						Text = Language.Get("GENERAL_OK")
					},
					new UIContentButton()
					{
						Text = Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS"),
						Type = UIContentButton.ButtonType.Positive,
						Delegate = delegate()
						{
							MenuFriends.Instantiate((InviteManager.IsSupport) ? UIFriends.PageType.Invite : UIFriends.PageType.Search, null, false);
						}
					}
				},
				true,
				UIPriority.Dialog,
				UIDialog.BehaviourType.HideIfHidden,
				false);
			
		return hasFriend;
	}
	
	/// <summary>
	/// Called by InvokeRepeating. It skips the refresh while the Connector is blocked or the client
	/// is disconnected.
	/// </summary>
	public void RefreshFriendsByTime()
	{
		if (!Connector.instance.Blocked && GameClient.instance.IsConnected)
		{
			RefreshFriends(false);
		}
	}
	
	private void EventSink_FriendStatusChanged(FriendStatusChangedEventArgs _Args)
	{
		foreach (PlayerInfo friend in m_Friends)
		{
			if (friend.ID == _Args.ID)
			{
				// Raises the event only on a real change and sends a one-element list for each
				// friend whose values differ.
				if (friend.Online != _Args.Online || friend.OnlineGID != _Args.GameID)
				{
					friend.Online = _Args.Online;
					friend.OnlineGID = _Args.GameID;
					
					if (OnUpdateStatus != null)
					{
						OnUpdateStatus(new List<PlayerInfo>() {friend});
					}
				}
			}
		}
	}
}
