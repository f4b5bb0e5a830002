using UnityEngine;

/// <summary>
/// A blackjack seat's panel: avatar, nick, money, gift and the "ready" badge once the seat's bet
/// is confirmed, kept over the seat's chip tray (Blackjack.GetRectForPlayer). A tap opens the
/// player's profile, the gift slot the gift shop. The seat's chat balloon (GUIPlayerChatView)
/// comes and goes with it. The table makes one for each seated player, its own seat included;
/// it flips out when the player leaves the table.
/// </summary>
public class GUIPlayerViewBlackjack : GUIPlayerViewPortrait
{
	private GUIPlayerChatView m_ChatView;
	private bool m_Leaving;

	public override Table Table { get; protected set; }

	protected override float GiftViewOffs
	{
		get { return ViewRect.center.y; }
	}

	protected override bool HasConfirmView
	{
		get { return true; }
	}

	/// <summary>
	/// The panel of _Player's seat; the first seat shows its gift on the left, the others on the right.
	/// </summary>
	public static GUIPlayerViewBlackjack Instantiate(Blackjack _Table, PlayerBlackjack _Player)
	{
		GUIPlayerViewBlackjack view = UITools.CreateObject<GUIPlayerViewBlackjack>(_Table, "seat" + _Player.PlaceIndex);
		view.Create(new Rect(0f, 0f, DEFAULT_WIDTH, DEFAULT_HEIGHT), _Table, _Player, true,
			_Player.PlaceIndex == 0 ? PlayerViewOrientation.Left : PlayerViewOrientation.Right);
		view.m_ChatView = GUIPlayerChatView.Instantiate(_Table.UIRootForPlayerChat, _Table, _Player);
		// The balloons stay above the seats.
		_Table.LinkChild(_Table.UIRootForPlayerChat);
		_Table.PlayerRemoved += view.OnPlayerRemoved;
		view.Place();
		return view;
	}

	protected override void Update()
	{
		base.Update();
		if (!m_Leaving)
		{
			Place();
			SetConfirm(((PlayerBlackjack)Player).Confirmed);
		}
	}

	protected override void DoDestroy()
	{
		if (Table.IsNotNULL())
			Table.PlayerRemoved -= OnPlayerRemoved;
		if (m_ChatView.IsNotNULL())
			m_ChatView.Remove();
		base.DoDestroy();
	}

	/// <summary>
	/// Centres the panel over the seat's rect.
	/// </summary>
	private void Place()
	{
		Rect rect = new Rect();
		if (Table.GetRectForPlayer(Player, ref rect))
			transform.position = new Vector3(rect.center.x, rect.center.y, transform.position.z);
	}

	private void OnPlayerRemoved(PlayerBase _Player)
	{
		if (_Player != Player || m_Leaving)
			return;
		m_Leaving = true;
		Remove();
	}
}
