/*
 * Shows the profile setup step after registration: avatar, nickname, money, location and a play
 * button. A nickname commit is applied locally at once and sent to the server, and a server error
 * restores the old nickname and shows an error dialog. Update lifts the content while the keyboard
 * is open and refreshes the location text from the account every frame. The play button loads the
 * default views behind a splash screen and marks the account as logged in.
 */
using UnityEngine;

[AddComponentMenu( "Scripts/Menu/SetupProfile" )]
public class MenuSetupProfile : MultiviewNode
{
	//=============================================================================
	public static void Instantiate()
	{
		MenuUtils.DetachAllAndAttachNew<MenuSetupProfile>( MultiviewSlot.TopLeft );
	}
	
	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input;
		}
	}
	
	protected override void DoAwake()
	{
		base.DoAwake();
		Create( UICamera.viewPort );
	}
	public override void OnProcessEvent( UIEvent _Event )
	{
		base.OnProcessEvent( _Event );
		
		if( _Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape )
		{
			MenuUtils.TryExitFromApp();
			UseEvent( _Event );
		}
	}
	
	//-----------------------------------------------------------------------------

	private UINode m_MoveGroup;
	/// <summary>
	/// Enabled while the keyboard is not done, so its phase rises toward 1 while typing and falls
	/// back after.
	/// </summary>
	private Smoother m_Shift = new Smoother( 6.0f );
	private UIText m_NickLabel;
	private UIButton m_LocationButton;
	
	//-----------------------------------------------------------------------------
	private void Update()
	{
		m_Shift.Enable = !UIKeyboard.Instance.Done;
		m_Shift.Update();
		// Same lift rule as the register screen, with a 182 rest position and a 70 floor.
		float y = Mathf.Max( 70.0f, 182.0f - ( m_Shift.Phase * RectInLCS.height * 0.5f ) );
		m_MoveGroup.Offset = new Vector2( 0, y );
		
		string location = Account.instance.Info.Location;
		if( string.IsNullOrEmpty( location ) )
		{
			location = Language.Get( "PROFILE_LOCATION_UNKNOWN" );
		}
		location = Utility.StringFormat( Language.Get( "PROFILE_LOCATION_OF_PLAYER" ), location );
		// Location can change after the view is built, so the text is rebuilt each frame but
		// assigned only when it differs.
		if( UINode.IsNotNULL( m_LocationButton ) && m_LocationButton.Text != location )
		{
			m_LocationButton.Text = location;
		}
	}
	
	private void OnChangedNickName( string _Name )
	{
		PlayerInfo playerInfo = Account.instance.Info;
		// Skips a name that equals the current nick or fails CheckNick; the commit handler then
		// shows the unchanged nick again.
		if( _Name != playerInfo.Nick && Utility.CheckNick( _Name ) )
		{
			string baseNick = playerInfo.Nick;
			// The nick is set before the reply; baseNick keeps the old one so the error callback
			// can restore both the account and the label.
			playerInfo.Nick = _Name;
			UIProcessing.Instantiate( Language.Get( "GENERAL_UPDATE_NICK" ) );
			GameClient.instance.Send( new Network.Packets.SetNick
				(
					_Name,
					( string _Nick ) => { UIProcessing.DestroyInstance(); },
					( string _Message ) =>
					{
						playerInfo.Nick = baseNick;
						m_NickLabel.Text = playerInfo.Nick;
						UIProcessing.DestroyInstance();
						UIDialogText.Instantiate( UIDialogModal.DEFAULT_ID, Language.Get( "ERROR" ), Language.Get( "LOGIN_ERROR_BAD_NICK" ), true, UIDialog.BehaviourType.HideIfHidden, false );
						StatisticManager.LogErrorMessage( "LOGIN_ERROR_BAD_NICK" );
					},
					() =>  { UIProcessing.DestroyInstance(); }
				 ) );
		}
	}
	
	public override void OnAttachView( MultiviewSlot _Slot, UINode _Group )
	{
		base.OnAttachView( _Slot, _Group );
		
		PlayerInfo playerInfo = Account.instance.Info;
		
		UIUtils.CreateBackground( this, UIUtils.EBackroundType.Main );
		
		m_MoveGroup = UINode.Create( this, "move_group", new Rect( 0, 182, RectInLCS.width, 300 ) );
		UIImage.Create( m_MoveGroup, "profile_back", new Rect( RectInLCS.width * 0.5f - 387, 3, 180, 267 ), UIRender.GetStyle( "profile_back" ) );
		UIPlayerAvatar.Create( m_MoveGroup, "avatar", new Rect( RectInLCS.width * 0.5f - 387, 46, 180, 180 ), playerInfo, false );
		m_NickLabel = UIText.Create( m_MoveGroup, "name", new Rect( RectInLCS.width * 0.5f - 387, 3, 180, 41 ), playerInfo.Nick, UIRender.GetStyle( "profile_name" ) );
		UIText.Create( m_MoveGroup, "amount", new Rect( RectInLCS.width * 0.5f - 387, 229, 180, 41 ), playerInfo.Amount.ToString( "C", Utility.CurrencyFormatInfo ), UIRender.GetStyle( "profile_money" ) );
		UIButton.Create( m_MoveGroup, "edit_photo", new Rect( RectInLCS.width * 0.5f - 387, 186, 180, 41 ), Language.Get( "PROFILE_EDIT_PHOTO" ), UIRender.GetStyle( "profile_edit_photo" ), GameManager.instance.CreateAvatarPhoto, (UIButtonHoverModificator)null );
		
		UIText.Create( m_MoveGroup, "label_info", new Rect( RectInLCS.width * 0.5f - 147, 0, 483, 36 ), Language.Get( "PROFILE_YOUR_INFO" ), UIRender.GetStyle( "label_your_info" ) );
		UITextField nickField = UITextField.Create( m_MoveGroup, "fields_login", new Rect( RectInLCS.width * 0.5f - 147, 46, 483, 57 ), playerInfo.Nick,Language.Get( "PROFILE_ENTER_YOU_NAME" ),
			UIRender.GetStyle( "textfield_one_line" ), AppConfig.NICK_MAX_LENGTH, false, UIKeyboardType.Text, true );
		// Empty commits are ignored; the label is then set from playerInfo.Nick, which holds the
		// new name only if OnChangedNickName accepted it.
		nickField.OnCommitChanges += ( string _Text ) => { if( !string.IsNullOrEmpty( _Text ) ) { OnChangedNickName( _Text ); m_NickLabel.Text = playerInfo.Nick; } };
		
		string location = playerInfo.Location;
		if( string.IsNullOrEmpty( location ) )
		{
			location = Language.Get( "PROFILE_LOCATION_UNKNOWN" );
		}
		m_LocationButton = UIButton.Create(m_MoveGroup,
			"button_location", new Rect( UICamera.halfWidth - 148.0f, 116.0f, 484.0f, 52.0f ), 
			Utility.StringFormat( Language.Get( "PROFILE_LOCATION_OF_PLAYER"), location ),
			UIRender.GetStyle( "button_forgot_password" ),
			GameManager.instance.UpdateLocation,
			UIButtonHoverModificator.DarkeningEffect );
		
		UIButton.Create( m_MoveGroup,
			"button_play",
			new Rect( RectInLCS.width * 0.5f - 47f + 12f - 5f + 15f, 184.0f, 228.0f, 51.0f ),
			true, false, false,
			Language.Get( "PROFILE_PLAY_BUTTON" ),
			UIRender.GetStyle( "dialog_button_positive" ),
			() =>
			{
				UISplash.Instantiate();
				// Each loading step reports progress to the splash and waits 0.1 seconds; the
				// splash is removed and the load is logged only when all views are done.
				MultiviewManager.instance.InstantiateDefaultViews( ( float _Progress ) => { UISplash.SetProgressRange( _Progress, 1.0f ); return new WaitForSeconds( 0.1f ); }, () => { UISplash.DestroyInstance(); StatisticManager.LogApplicationLoaded( "main_menu" ); } );
				// Set right after loading starts, not when it finishes.
				Account.instance.Status = AccountStatus.Logged;
			} );
	}
	
	//-----------------------------------------------------------------------------
	public override void OnDetachView()
	{
		base.OnDetachView();
		Remove( 0.0f );
	}
}
