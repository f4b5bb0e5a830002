using UnityEngine;

/// <summary>
/// Quick chat panel opened from the local player's seat: one button per quick emoji
/// (UIFastButtonsPanel.FAST_EMOJI); a tap sends it to the table chat (CHATADD) and closes the
/// panel.
/// </summary>
public class UIFastActionsPanel : UINode
{
	private const float BUTTON_SIZE = 56f;

	private Table m_Table;

	public static UIFastActionsPanel Create(Table _Table)
	{
		UIFastActionsPanel panel = UITools.CreateObject<UIFastActionsPanel>(_Table, "FastActionsPanel");
		panel.Create(new Rect(0, 0, BUTTON_SIZE * UIFastButtonsPanel.FAST_EMOJI.Length, BUTTON_SIZE));
		panel.m_Table = _Table;
		panel.gameObject.SetActive(false);
		return panel;
	}

	/// <summary>Opens the panel centred on the world point _Position.</summary>
	public void Show(Vector3 _Position)
	{
		RemoveAllNodes();
		transform.position = new Vector3(_Position.x, _Position.y, transform.position.z);
		for (int i = 0; i < UIFastButtonsPanel.FAST_EMOJI.Length; i++)
		{
			string emoji = UIFastButtonsPanel.FAST_EMOJI[i];
			Rect rect = new Rect(-RectInLCS.width * 0.5f + i * BUTTON_SIZE, -BUTTON_SIZE * 0.5f, BUTTON_SIZE, BUTTON_SIZE);
			UIButton.Create(this, "emoji" + i, rect, emoji, UIRender.GetStyle("fast_action_button"), () => Send(emoji));
		}
		gameObject.SetActive(true);
	}

	private void Send(string _Text)
	{
		gameObject.SetActive(false);
		if (m_Table.IsNULL() || m_Table.Session == null || m_Table.Session.Table == null)
			return;
		GameClient.instance.Send(new Network.Packets.ChatAdd(m_Table.Session.Table.ID, _Text, null, Print.LogError));
	}
}
