/*
 * Builds a vertical profile card for one social friend and keeps its name and invite area in sync
 * each frame. The card holds a spacer, a centered framed avatar, the friend's name and an invite
 * area. Create stores the friend and lays out the nodes before forcing the first fill, so
 * UpdateName and UpdateInvite find their target nodes. Update then polls the friend and the social
 * manager, and rebuilds only when the name or the invited flag changes. The invite button drives
 * the provider's invite promise, with a processing overlay until it resolves, and caches the
 * friend on success.
 */
using System.Collections.Generic;
using UnityEngine;

using Promises;

public class UISocialFriendProfile : UILinkedList {
	/// <summary>
	/// Number of localized invite hints to rotate through: five for poker or blackjack builds,
	/// otherwise one, in which case GetHintText always picks hint 1.
	/// </summary>
	readonly int TOTAL_HINTS_NUM = AppConfig.IS_POKER || AppConfig.IS_BLACKJACK ? 5 : 1;

	SocialFriend m_Friend;

	string m_Name;
	UIText m_NameGroup;

	bool m_IsInvited;
	UINode m_InviteGroup;

	/// <summary>
	/// Static, so the last hint shown is shared by every profile card, and the next card avoids
	/// repeating it.
	/// </summary>
	static int m_LastHintNumber = 0;

	#region Interface

	public static UISocialFriendProfile Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Profile) {
		UISocialFriendProfile obj = UITools.CreateObject<UISocialFriendProfile>(_Group, _ID);
		obj.Create(_Rect, _Profile);
		return obj;
	}

	public SocialFriend Friend {
		get { return m_Friend; }
	}

	public void Create(Rect _Rect, SocialFriend _Friend) {
		Create(_Rect, Direction.Vertical);

		m_Friend = _Friend;

		CreateDescrNode();

		// Forced so the first pass fills the name and the invite area even when the default m_Name
		// and m_IsInvited already match the friend.
		UpdateName(true);
		UpdateInvite(true);
	}

	void Update() {
		if(m_Friend == null) {
			return;
		}

		UpdateName();
		UpdateInvite();
	}

	void CreateDescrNode() {
		// Layout from top to bottom: a spacer, then inside a 400-high group the 118-square avatar
		// centered at y 40, the name at y 168 (40 + 118 + 10) and the invite area at y 213 (168 +
		// 45).
		CreateEmptyNode(AppConfig.IS_HD ? 55 : 15);

		var descrGroup = UINode.Create(this, "info", new Rect(0, 0, RectInLCS.width, 400f));
		{
			float shift = 40f;
			float size  = 118f;
			var avatarNode = UINode.Create(descrGroup, "avatar_node", new Rect((RectInLCS.width - size) / 2f, shift, size, size));
			UIWebImage.Create(avatarNode, "avatar", new Rect(0f, 0f, size, size)
				, AtlasManager.instance.PrefetchGenericImage(m_Friend.PictureUrl), true, true, UIScaleMode.ScaleToFit, UIReflectType.None );

			UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");

			// The frame rect is the avatar rect grown by the frame style's padding, so the frame
			// surrounds the picture instead of covering it.
			UIResizableNode.Create(avatarNode, "ResizableNode", avatarNode.RectInLCS, _Node => {
				UIFrame.Create(_Node, "avatar_frame", frameStyle.AddPaddingToRect(avatarNode.RectInLCS), frameStyle);
			});

			shift += size + 10;
			m_NameGroup = UIText.Create(descrGroup, "name", new Rect(0f, shift, descrGroup.RectInLCS.width, 40f), string.Empty, UIRender.GetStyle("social_friends_title_label"));
			shift += 45;

			m_InviteGroup = UINode.Create(descrGroup, "invite", new Rect(0f, shift, descrGroup.RectInLCS.width, 120f));
		}
	}

	void UpdateName(bool _Force = false) {
		if(m_NameGroup.IsNULL()) {
			return;
		}

		if((m_Friend.Name == m_Name) && !_Force) {
			return;
		}

		m_Name = m_Friend.Name;
		m_NameGroup.Text = m_Name;
	}

	void UpdateInvite(bool _Force = false) {
		float marginLeft = 40f;

		// Invite UI exists only when the active social manager can list friends; with any other
		// manager the area stays empty.
		if(m_InviteGroup.IsNULL() || (SocialManager.Instance is FriendListProviderSocialManager) == false) {
			return;
		}
		FriendListProviderSocialManager friendsProvider = (FriendListProviderSocialManager) SocialManager.Instance;

		// Rebuilds only when the invited status changes, because the whole group is torn down and
		// recreated below.
		if((friendsProvider.FriendIsInvited(m_Friend) == m_IsInvited) && !_Force) {
			return;
		}

		m_IsInvited = friendsProvider.FriendIsInvited(m_Friend);

		m_InviteGroup.RemoveAllNodes();

		UIText.Create(m_InviteGroup, "name", new Rect(0f, 0, m_InviteGroup.RectInLCS.width, 70), GetHintText(), UIRender.GetStyle("social_friends_hint_label"));

		float shift = 83f;
		float height = AppConfig.IS_HD ? 45 : 50;

		// When invited, the status text is centered by its measured width and the sign sits 40
		// units left of it, 20 wide; otherwise a button fills the middle third of the group.
		if(m_IsInvited) {
			UIStyle style = UIRender.GetStyle("social_friend_profile_invited");
			string str = Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS");
			float width = style.CalcScreenWidth(str);
			float left = (m_InviteGroup.RectInLCS.width - width) / 2;
			UIText.Create(m_InviteGroup, "invite", new Rect(left, shift, width, height), str, style);
			UIImage.Create(m_InviteGroup, "sign", new Rect(left - marginLeft, shift, marginLeft / 2, height), UIRender.GetStyle("friends_invite_sign"));
		} else {
			string styleName = string.Format("dialog_button_neutral_social{0}", AppConfig.IS_HD ? "_hd" : string.Empty);

			UIButton.Create(m_InviteGroup, string.Format("invite_{0}_friend_button", friendsProvider.InviteFriendsLabel.ToLowerInvariant()),
				new Rect(m_InviteGroup.RectInLCS.width / 3, shift, m_InviteGroup.RectInLCS.width / 3 - 2, height - 2), true, true, false,
				friendsProvider.InviteFriendsLabel, UIRender.GetStyle(styleName), () => {
					LogButtonClick();
					// The processing overlay stays up until the promise resolves, whichever way it
					// ends.
					UIProcessing.Instantiate();
					var promise = friendsProvider.InviteFriends(AppConfig.DOWNLOAD_APP_LINK, new List<SocialFriend> { m_Friend });
					promise.OnSuccess(() => {
						LogInvitation();
						// Once the friend is cached as invited, the next Update sees a changed
						// status and swaps the button for the invited label.
						friendsProvider.AddInvitedFriendToCache (m_Friend );
					});
					promise.OnResolved (() => {
						UIProcessing.DestroyInstance ();
					});
					(promise as Promise<string>).OnFail (str => {
						// A cancelled login shows no dialog, but every failure is still logged as
						// a statistic.
						if (str != "USER_CANCELLED_LOGIN") {
							UIDialogText.Instantiate (UIDialogModal.DEFAULT_ID, Language.Get ("ERROR"), str ?? Language.Get ("ERROR_CANT_LOGIN_TO_FACEBOOK"));
						}
						StatisticManager.LogErrorMessage ("ERROR_CANT_LOGIN_TO_FACEBOOK");
					});

				}, UIButtonHoverModificator.AppearingEffect );
		}
	}

	string GetHintText() {
		if (m_IsInvited) {
			return Language.Get ("FRIEND_ALREADY_INVITED");
		}

		// Random.Range with ints excludes the upper bound, so num is 1..TOTAL_HINTS_NUM. A repeat
		// of the last hint moves up by one and wraps past the top: with 5 hints and last 5, a roll
		// of 5 becomes 6 and then 1.
		int num = Random.Range(1, TOTAL_HINTS_NUM + 1);
		if (num == m_LastHintNumber) num += 1;
		if (num > TOTAL_HINTS_NUM) num = 1;
		m_LastHintNumber = num;
		return Language.Get(string.Format("INVITE_AND_PLAY_{0}_{1}", AppConfig.IS_POKER ? "POKER" : AppConfig.GAME_ID.ToString(), num));
	}

	void LogInvitation() {
		StatisticManager.LogInviteSocialFriend(SocialManager.Instance.SocialName, m_Friend);
	}

	void LogButtonClick() {
		StatisticManager.LogSocialInviteButton(SocialManager.Instance.SocialName, m_Friend);
	}

	/// <summary>
	/// A zero-width node whose height only pushes later list entries down.
	/// </summary>
	void CreateEmptyNode(float _Height) {
		UINode.Create(this, "null", new Rect(0f, 0, 0, _Height));
	}

	#endregion
}
