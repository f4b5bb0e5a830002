using System.Collections;
using UnityEngine;

/// <summary>
/// Layer of a table's gift animations (Table.GUIGiftAnim): a gift given at the desk
/// (EventSink.GameGiftReceived) becomes the receiving player's gift, and the gift view of that
/// seat (Table.GetGiftView) pops up with it.
/// </summary>
public class GUIGiftAnimator : UINode
{
	private const float POP_TIME = 0.5f;

	private Table m_Table;

	public static GUIGiftAnimator Create(Table _Table)
	{
		GUIGiftAnimator animator = UITools.CreateObject<GUIGiftAnimator>(_Table, "gift_animator");
		animator.Create(new Rect(0f, 0f, 0f, 0f));
		animator.m_Table = _Table;
		EventSink.GameGiftReceived += animator.OnGiftReceived;
		return animator;
	}

	protected override void DoDestroy()
	{
		EventSink.GameGiftReceived -= OnGiftReceived;
		base.DoDestroy();
	}

	private void OnGiftReceived(GameGiftReceivedEventArgs _Args)
	{
		PlayerBase player = m_Table.CheckEvent(_Args) ? m_Table.GetPlayerByID(_Args.PlayerID) : null;
		if (player == null)
			return;

		player.Gift = new Property { TypeID = _Args.GiftID, FromID = _Args.FromID };
		UINode view = m_Table.GetGiftView(_Args.PlayerID);
		if (view.IsNotNULL())
		{
			Hashtable args = new Hashtable();
			args.Add("easetype", "easeOutQuad");
			args.Add("scale", Vector3.zero);
			args.Add("time", POP_TIME);
			iTween.ScaleFrom(view.gameObject, args);
		}
	}
}
