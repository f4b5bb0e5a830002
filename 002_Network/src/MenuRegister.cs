/*
 * Drives the account sign-up screen: it lays out email, password and confirm fields, then
 * registers the account and logs it in over the game connection. OnAttachView builds the controls,
 * and each field commit copies its text into m_Login, m_Password or m_Confirm and re-checks
 * whether the register button is enabled. Pressing register connects to the server, and the
 * connection events then drive a two-step flow held in m_State: Register sends CreateProfile, and
 * on success the state turns to Login and a Login packet is sent. A successful login moves on to
 * MenuSetupProfile, while any failure or cancel resets to Register, drops the connection and shows
 * an error. Update and CheckKb keep the on-screen keyboard and the field group's vertical position
 * in step with focus.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Register")]
public class MenuRegister : MultiviewNode
{
	/// <summary>
	/// Phase of the server flow, read by the connection event handlers; the field starts at
	/// Register, the enum's first value.
	/// </summary>
	enum State
	{
		Register,
		Login
	}
	
	/// <summary>
	/// Last committed field texts; OnAttachView seeds the fields from them, so entered text is kept
	/// across re-attaching.
	/// </summary>
	private string m_Login = string.Empty;
	private string m_Password = string.Empty;
	private string m_Confirm = string.Empty;
	
	/// <summary>
	/// Its phase is set to 0 or 1 each frame in Update and drives how far the field group lifts
	/// while the keyboard is shown.
	/// </summary>
	private Smoother m_Shift = new Smoother( 6.0f, false );
	
	private State m_State;
	
	private UINode m_MoveGroup; 
	private UINode m_ErrorGroup;
	
	private UIButton m_RegisterButton;
	private UIText m_ErrorText;
	private UISkin m_Skin;
	
	private UITextField m_LoginField;
	private UIPassField m_PassField;
	private UIPassField m_ConfirmField;
	
	/// <summary>
	/// Previous result of OutOfFocusAndIsTopFocusController, so CheckKb acts only when that result
	/// changes.
	/// </summary>
	private bool m_PrevOutOfFocus = true;
	
	//=============================================================================
	public static void Instantiate()
	{
		// Drops any current session and connection first, so registration always starts from a
		// fresh connect.
		Account.instance.DoLogout( false );
		Account.instance.Status = AccountStatus.Disconnect;
		if( GameClient.instance.IsConnected )
		{
			GameClient.instance.Disconnect( false, false );
		}
		
		MenuUtils.DetachAllAndAttachNew<MenuRegister>( MultiviewSlot.TopLeft );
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
		
		// Both connection failure and server disconnect go to one handler, which chooses what to
		// do from m_State; DoDestroy removes the same three handlers.
		EventSink.ConnectionSuccess += EventSink_ConnectionSuccess;
		EventSink.ConnectionFailed += EventSink_ConnectionFailed;
		EventSink.DisconnectedFromServer += EventSink_ConnectionFailed;
		
		// OnAttachView takes several styles from this skin, so it has to be loaded here before the
		// view is attached.
		m_Skin = (UISkin)Resources.Load( "Skins/Login", typeof(UISkin) );
		
		if( m_Skin == null )
		{
			Print.LogError( "Cant load skin for register" );
		}
		
		if( m_Skin != null )
		{
			UIRender.ValidateSkin( m_Skin, false );
		}
	}
	
	protected override void DoDestroy()
	{
		base.DoDestroy();
		EventSink.ConnectionSuccess -= EventSink_ConnectionSuccess;
		EventSink.ConnectionFailed -= EventSink_ConnectionFailed;
		EventSink.DisconnectedFromServer -= EventSink_ConnectionFailed;
		
		m_MoveGroup = null;
		m_ErrorGroup = null;
		m_RegisterButton = null;
		m_ErrorText = null;
		m_Skin = null;
		
		// Lets the skin asset, whose reference was just cleared, be released.
		Resources.UnloadUnusedAssets();
		
		CheckKb();
	}
	
	public override void OnProcessEvent( UIEvent _Event )
	{
		base.OnProcessEvent( _Event );
		
		if( _Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape )
		{
			MenuUtils.TryExitFromApp();
			UseEvent( _Event );
		}
		
		// A touch while this menu has focus and owns a keyboard that is still open ends editing in
		// all three fields and closes the keyboard.
		if( _Event.Type == UIEventType.TouchDown && 
			!OutOfFocusAndIsTopFocusController() && 
			UIKeyboard.Instance.NodeIsOwnerOrKbOrphan( ControlFocusID ) &&
			!UIKeyboard.Instance.Done )
		{
			if( UINode.IsNotNULL( m_LoginField ) && m_LoginField.IsEditing ) m_LoginField.StopEditing();
			if( UINode.IsNotNULL( m_PassField ) && m_PassField.IsEditing ) m_PassField.StopEditing();
			if( UINode.IsNotNULL( m_ConfirmField ) && m_ConfirmField.IsEditing ) m_ConfirmField.StopEditing();
			
			UIKeyboard.Instance.Hide();
		}
	}
	
	private void Update()
	{
		CheckKb();
		// Phase is 1 only while an unfinished keyboard with a nonzero height belongs to this node.
		m_Shift.Phase = !UIKeyboard.Instance.Done && UIKeyboard.Instance.Rect.height > 0.0f && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan( ControlFocusID ) ? 1.0f : 0.0f;
		
		// Lifts the group by half the view height at full phase, but never above y 92; with a
		// 400-high view, 225 - 200 = 25 is clamped to 92.
		float y = Mathf.Max( 92.0f, 225.0f - ( m_Shift.Phase * RectInLCS.height * 0.5f ) );
		m_MoveGroup.Rect = new Rect( 0.0f, y, RectInLCS.width, 300.0f );
	}
	
	public override void OnAttachView( MultiviewSlot _Slot, UINode _Group )
	{
		base.OnAttachView( _Slot, _Group );
		Create( UICamera.viewPort );
		
		BecomeFocusController();
		
		UIBackground back = UIUtils.CreateBackground( this, UIUtils.EBackroundType.Main );
		back.IgnoreEvents = true;
		
		Rect titleRect = new Rect( 0, 12, RectInLCS.width, 80.0f );
		UIText.Create( this, "title", titleRect, Language.Get( "LOGIN_REGISTER_TITLE" ), m_Skin.GetStyle( "menu_login_title" ) );
		
		Rect moveRect = new Rect( 0.0f, 225.0f, RectInLCS.width, 300.0f );
		m_MoveGroup = UINode.Create( this, "move_group", moveRect );
		
		UIImage.Create( m_MoveGroup, "fields_image", new Rect( RectInLCS.width * 0.5f - 242.0f, 0.0f, 481.0f, 156.0f ), m_Skin.GetStyle( "textfield_three_lines" ) );
		m_LoginField = UITextField.Create( m_MoveGroup, "login", new Rect( RectInLCS.width * 0.5f - 242.0f, 0.0f, 480.0f, 53.0f ), m_Login, Language.Get( "LOGIN_EMAIL" ), UIRender.GetStyle( "textfield_email" ), 255, true, UIKeyboardType.Email, true );
		// Each commit stores the text and re-checks the register button's enabled state.
		m_LoginField.OnCommitChanges += ( string _Text ) => { m_Login = _Text; UpdateRegisterCondition(); };
		
		m_PassField = UIPassField.Create( m_MoveGroup, "password", new Rect( RectInLCS.width * 0.5f - 242.0f, 55.0f, 480.0f, 53.0f ), m_Password, Language.Get( "LOGIN_PASSWORD" ), UIRender.GetStyle( "textfield_password" ), 255, true, UIKeyboardType.Password );
		m_PassField.OnCommitChanges += ( string _Text ) => { m_Password = _Text; UpdateRegisterCondition(); };
		
		m_ConfirmField = UIPassField.Create( m_MoveGroup, "confirm", new Rect( RectInLCS.width * 0.5f - 242.0f, 103.0f, 480.0f, 53.0f ), m_Confirm, Language.Get( "LOGIN_CONFIRM_PASSWORD" ), UIRender.GetStyle( "textfield_password" ), 255, true, UIKeyboardType.Password );
		m_ConfirmField.OnCommitChanges += ( string _Text ) => { m_Confirm = _Text; UpdateRegisterCondition(); };
		
		// Next-field navigation cycles login, password, confirm and back to login.
		m_LoginField.GotoNextControl = m_PassField.BeginEditing;
		m_PassField.GotoNextControl = m_ConfirmField.BeginEditing;
		m_ConfirmField.GotoNextControl = m_LoginField.BeginEditing;
		
		// Starting to edit any one field stops editing in the other two, so only one field edits
		// at a time.
		m_ConfirmField.BeginChanges += () => { if( UINode.IsNotNULL( m_PassField ) )	m_PassField.StopEditing();	if( UINode.IsNotNULL( m_LoginField ) )	m_LoginField.StopEditing(); };
		
		m_PassField.BeginChanges += () =>
		{
			if( UINode.IsNotNULL( m_ConfirmField ) )
				m_ConfirmField.StopEditing();
			if( UINode.IsNotNULL( m_LoginField ) )
				m_LoginField.StopEditing();
		};
		m_LoginField.BeginChanges += () => { if( UINode.IsNotNULL( m_PassField ) )	m_PassField.StopEditing();	if( UINode.IsNotNULL( m_ConfirmField ) )	m_ConfirmField.StopEditing(); };
		
		// Reverting a field clears hot and focus control, but only while this menu is the top
		// focus controller and owns the keyboard.
		System.Action<string> revertChangesHandler = ( string _Text ) => { if( IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan( ControlFocusID ) ) { ResetHotControlAndFocusControl(); } };
		
		m_LoginField.OnRevertChanges += revertChangesHandler;
		m_PassField.OnRevertChanges += revertChangesHandler;
		m_ConfirmField.OnRevertChanges += revertChangesHandler;
		
		UIButton.Create( m_MoveGroup,
			"button_back",
			new Rect( RectInLCS.width * 0.5f - 260.0f + 12f - 5f + 15f, 176.0f, 228.0f, 51.0f ),
			true, false, false,
			Language.Get( "GENERAL_BACK" ),
			UIRender.GetStyle( "dialog_button_neutral" ),
			() => { MenuLogin.Instantiate(false, false); } );
		m_RegisterButton = UIButton.Create( m_MoveGroup,
			"button_register",
			new Rect( RectInLCS.width * 0.5f - 5f + 15f, 176.0f, 228.0f, 51.0f ),
			true, false, false,
			Language.Get( "LOGIN_CREATE_ACCOUNT_BUTTON" ),
			UIRender.GetStyle( "dialog_button_positive" ), 
			() =>
			{
				// Matching passwords are checked only on press, since UpdateRegisterCondition
				// tests only that each field is non-empty and that the email is valid.
				if( m_Password != m_Confirm )
				{
					UpdateErrorMessage( Language.Get( "ERROR_PASSWORDS_MUST_BE_SAME" ) );
				}
				else
				{
					UIProcessing.Instantiate( Language.Get( "GENERAL_CONNECT_TO_SERVER" ) );
					// The actual registration happens in EventSink_ConnectionSuccess once this
					// connect succeeds.
					GameClient.instance.Connect();
				}
			} );
		
		// Placed left of the fields; the empty message set at the end of this method hides it
		// until an error arrives.
		m_ErrorGroup = UINode.Create( m_MoveGroup, "error_group", new Rect( RectInLCS.width * 0.5f - 473.0f, 22.0f, 227.0f, 142.0f ), false );
		UIStyle errorIconStyle = m_Skin.GetStyle( "error_icon" );
		UIImage.Create( m_ErrorGroup, "error_icon", new Rect( 0.0f, 0.0f, 227.0f, errorIconStyle.SpriteSize.height ), errorIconStyle );
		// The label fills the 142 height left under the icon, so its height is 142 minus the icon
		// sprite height.
		m_ErrorText = UIText.Create( m_ErrorGroup, "error_label", new Rect( 0.0f, errorIconStyle.SpriteSize.height, 227.0f, 142.0f - errorIconStyle.SpriteSize.height ),
			string.Empty, m_Skin.GetStyle( "error_label" ) );
		
		UpdateRegisterCondition();
		UpdateErrorMessage( string.Empty );
	}
	
	public override void OnDetachView()
	{
		base.OnDetachView();
		Remove( 0.0f );
	}
	
	private void EventSink_ConnectionSuccess()
	{
		// In the Register phase a new connection sends CreateProfile; on success it stores the
		// login and switches to Login before sending the Login packet, so a reconnect during login
		// resends requests instead of registering again.
		if ( m_State == State.Register )
		{
			// register first
			GameClient.instance.Send( new Network.Packets.CreateProfile( m_Login,
																		m_Password,
																		Utility.GetGuestUserName(),
																		() =>
																		{
																			Account.instance.Login = m_Login;
																			Account.instance.SetAuthData( string.Empty, AccountType.Roulette );
																			
																			// after register try first login
																			m_State = State.Login;
																			GameClient.instance.Send( new Network.Packets.Login( m_Login, m_Password, LoginSuccess, ConnectOrRegisterFailed, ConnectOrRegisterCancelled ) );
																		}, ConnectOrRegisterFailed, ( () => UIProcessing.DestroyInstance() ) ) );
		}
		else if ( m_State == State.Login )
		{
			// After a reconnect in the Login phase, requests still queued on the client are sent
			// again.
			GameClient.instance.ResendRequests();
		}
	}
	
	//-----------------------------------------------------------------------------
	private void EventSink_ConnectionFailed()
	{
		if ( m_State == State.Register )
		{
			ConnectOrRegisterFailed( Language.Get( "ERROR_CANT_CONNECT_TO_SERVER" ) );
		}
		else if ( m_State == State.Login )
		{
			// In the Login phase a failed connection retries Connect after 2 seconds rather than
			// showing an error.
			GameClient.instance.Invoke( "Connect", 2.0f );
		}
	}
	
	//-----------------------------------------------------------------------------
	private void UpdateRegisterCondition()
	{
		// Enabled only when all three fields are non-empty and the login passes the email check; a
		// disabled button is drawn at 70% alpha.
		bool condition = !string.IsNullOrEmpty( m_Login ) && !string.IsNullOrEmpty( m_Password ) && !string.IsNullOrEmpty( m_Confirm ) && Utility.IsEmailAddressValid( m_Login );
		if( UINode.IsNotNULL( m_RegisterButton ) )
		{
			m_RegisterButton.Condition = condition;
			m_RegisterButton.Color = ( condition ) ? Color.white : new Color( 1, 1, 1, 0.7f );
		}
	}
	
	//-----------------------------------------------------------------------------
	private void UpdateErrorMessage( string _Error )
	{
		// An empty or null message hides the error group, any other text shows it.
		if ( !string.IsNullOrEmpty( _Error ) )
		{
			m_ErrorGroup.gameObject.SetActive( true );
			m_ErrorText.Text = _Error;
		}
		else
		{
			m_ErrorGroup.gameObject.SetActive( false );
		}
	}
	
	private void LoginSuccess( Network.Packets.Login.ResponseArgs _Response )
	{
		// A CHANGE_SERVER result hands off to another server and returns, leaving the processing
		// overlay up and staying in the Login phase.
		if( _Response.Value == (int)Network.Events.LoginResult.CHANGE_SERVER )
		{
			GameClient.instance.ChangeServer( _Response.ServerID, false, true );
			return;
		}
		
		UIProcessing.DestroyInstance();
		Account.instance.DoLogin( _Response );
		MenuSetupProfile.Instantiate();
	}
	//-----------------------------------------------------------------------------
	private void ConnectOrRegisterFailed( string _Error )
	{
		// Cancelling first tears down state and connection, then the message is shown.
		ConnectOrRegisterCancelled();
		UpdateErrorMessage( _Error );
	}
	
	//-----------------------------------------------------------------------------
	private void ConnectOrRegisterCancelled()
	{
		Print.Log( "[MenuRegister] Connect or register cancelled" );
		// Going back to Register makes the next button press start the whole create-and-login flow
		// again.
		m_State = State.Register;
		UIProcessing.DestroyInstance();
		GameClient.instance.Disconnect( false, false );
		GameClient.instance.ClearRequests( true );
	}
	
	private void CheckKb()
	{
		// Runs only on a focus change; on losing focus it ends editing in all three fields and
		// hides the keyboard if this menu owns it.
		if( m_PrevOutOfFocus != OutOfFocusAndIsTopFocusController() )
		{
			m_PrevOutOfFocus = OutOfFocusAndIsTopFocusController();
			if( m_PrevOutOfFocus )
			{
				if( UINode.IsNotNULL( m_LoginField ) )
				{
					m_LoginField.StopEditing();
				}
				if( UINode.IsNotNULL( m_PassField ) )
				{
					m_PassField.StopEditing();
				}
				if( UINode.IsNotNULL( m_ConfirmField ) )
				{
					m_ConfirmField.StopEditing();
				}
				
				if( IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan( ControlFocusID ) )
				{
					UIKeyboard.Instance.Hide();
				}
			}
		}
		
		// Independent of focus changes, a keyboard this menu owns is hidden as soon as it reports
		// Done.
		if( IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan( ControlFocusID ) && UIKeyboard.Instance.Done )
		{
			UIKeyboard.Instance.Hide();
		}
	}
}
