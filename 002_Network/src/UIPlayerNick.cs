/*
 * Shows a player's nick, as an editable field for the account player when editing is allowed and
 * as a read-only label otherwise. The field's commit handler validates the new nick, applies it at
 * once, sends SetNick and restores the old nick on error. Update and the Player setter both call
 * UpdateNickValue. It reads the nick from Account.instance.Info for the account player and from
 * PlayerInfo otherwise, and writes the label only when the value differs from the cached m_Nick.
 */
using UnityEngine;

[UIPool.PoolType]
public class UIPlayerNick : UINode {
	private PlayerInfo	m_Player	= null;
	private string	m_Nick	= null;
	private UINode	m_Label	= null;

	public UIPlayerNick () {
	}

	static public UIPlayerNick Create ( UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, bool _CanEdit, int? _MaxLength = null ){
		UIPlayerNick _UINick	= UITools.CreateObject<UIPlayerNick>( _Group, _ID );

		_UINick.Create( _Rect, _Profile, _Style, _CanEdit, _MaxLength );
		
		return _UINick;
	}

	public PlayerInfo Player { get { return m_Player; } set { m_Player = value; UpdateNickValue(); } }

	void Update () {
		UpdateNickValue();
	}

	public void Create ( Rect _Rect, PlayerInfo _Profile, UIStyle _Style, bool _CanEdit, int? _MaxLength ) {
		base.Create( _Rect );
		
		m_Player	= _Profile;
		// A null player shows an empty nick, and UpdateNickValue then leaves the label alone.
		m_Nick		=  m_Player == null ? string.Empty : m_Player.Nick;
		
		if( m_Player != null && m_Player.IsAccount && _CanEdit ) {
			// The editable field always uses NICK_MAX_LENGTH; _MaxLength applies only to the
			// read-only label.
			var nickField = UITextField.Create( this, "nick", RectInLCS, m_Nick, string.Empty, _Style, AppConfig.NICK_MAX_LENGTH, false, UIKeyboardType.Text, false);
			nickField.OnCommitChanges += ( _Text ) => {
				if (_Text != m_Player.Nick)
				{
					if ( Utility.CheckNick( _Text ) )
					{
						// The nick is applied before the server replies, and baseNick is kept so
						// the error callback can roll back.
						var baseNick = m_Player.Nick;
						m_Player.Nick	= _Text;
						m_Nick = _Text;
						UIProcessing.Instantiate(Language.Get("GENERAL_UPDATE_NICK"));
						GameClient.instance.Send(new Network.Packets.SetNick(_Text,
							(nick) => {
								// The success callback and the last callback only close the
								// processing overlay.
								UIProcessing.DestroyInstance();
							},
							(message) =>
							{
								UIProcessing.DestroyInstance();
								// Restores both the player's nick and the cache, so
								// UpdateNickValue won't see a stale value.
								m_Player.Nick = baseNick;
								m_Nick = baseNick;
								UIDialogText.Instantiate( UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("LOGIN_ERROR_BAD_NICK"));
								StatisticManager.LogErrorMessage("LOGIN_ERROR_BAD_NICK");
							},
							() => {
								UIProcessing.DestroyInstance();
							}));
					} else
					{
						// An invalid nick puts the field back to the current one.
						nickField.Text = m_Player.Nick;
					}
				}
			};
			m_Label = nickField;
		} else {
			// The cap never exceeds the config limit: a requested length above NICK_MAX_LENGTH
			// falls back to it.
			int maxLength = _MaxLength.HasValue ? Mathf.Min(_MaxLength.Value, AppConfig.NICK_MAX_LENGTH) : AppConfig.NICK_MAX_LENGTH;
			m_Label	= UIText.Create( this, "nick", RectInLCS, m_Nick, _Style, false, maxLength);
		}
	}

	public void BeginEditing()
	{
		// Does nothing for the read-only label.
		if (m_Label is UITextField)
			(m_Label as UITextField).BeginEditing();
	}

	void UpdateNickValue () {
		if ( m_Label.IsNotNULL() && m_Player != null ) {

			// For the account player, the source is Account.instance.Info.Nick, not the PlayerInfo
			// passed in.
			if ( ( m_Player.IsAccount ? Account.instance.Info.Nick : m_Player.Nick ) != m_Nick ) {
				m_Nick	= m_Player.IsAccount ? Account.instance.Info.Nick : m_Player.Nick;

				// m_Label holds either label type, so each type is set through its own Text
				// property.
				if ( m_Label is UIText ) ( m_Label as UIText ).Text	= m_Nick;
				else if ( m_Label is UITextField ) ( m_Label as UITextField ).Text	= m_Nick;
			}
		}
	}
}
