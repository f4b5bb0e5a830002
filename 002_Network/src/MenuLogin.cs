/*
 * Builds the login screen, starts each kind of login, and after a successful login moves on to the
 * main views or to a table. The static Instantiate tears down the other menus, logs out and
 * disconnects, then attaches a fresh MenuLogin. Depending on the LoginManager workflow, that new
 * node either builds the email/password form or starts an automatic login. Every login kind passes
 * its promise to CommonLogin, which shows a splash and routes failure, cancel and success to the
 * handlers below. On success the code loads the default views, joins the first supported table
 * from the response, and marks the account as logged. The static m_StopDefaultLoginType flag is
 * shared across instances; when set, the next attach neither builds the form nor starts a login,
 * so a dialog can stand alone.
 */
using UnityEngine;
using System.Collections.Generic;

using Promises;
using static Network.Packets.Login;

[AddComponentMenu("Scripts/Menu/Login")]
public class MenuLogin : MultiviewNode
{
    /// <summary>
    /// Static, so it survives the destroy-and-recreate done by Instantiate. When true, OnAttachView
    /// leaves the screen empty behind a dialog. Relogin and LoginCancelled (under OnlyAuto) set it,
    /// and their dialog buttons clear it before logging in again.
    /// </summary>
    private static bool m_StopDefaultLoginType = false;
    /// <summary>
    /// Share of the splash progress bar given to the network login; default-view loading fills the
    /// rest. For example, a view progress of 0.4 maps to 0.5 + 0.4 * 0.5 = 0.7.
    /// </summary>
    private const float LOGIN_PROGRESS_LIMIT = 0.5f;
    /// <summary>
    /// LoginFailed maps this error value to an empty message, which hides the error group instead
    /// of showing text.
    /// </summary>
    public const string USER_CANCELLED_LOGIN = "USER_CANCELLED_LOGIN";
    /// <summary>
    /// Set to Time.realtimeSinceStartup once the post-login splash has been removed. It is static,
    /// so InitTime can still be read after this node is destroyed.
    /// </summary>
    private static float m_InitTime = 0f;

    /// <summary>
    /// Hold only committed field text, written by the fields' OnCommitChanges handlers. PokerLogin
    /// and UpdateLoginCondition read these values, not the live text. CreateView seeds m_Login from
    /// Account.instance.Login.
    /// </summary>
    private string m_Login = string.Empty;
    private string m_Password = string.Empty;

    private UINode m_LoginGroup = null;
    private UIButton m_LoginSocial = null;
    private UIButton m_LoginGuest = null;

    private UITextField m_LoginTF = null;
    private UITextField m_PassTF = null;

    private UINode m_MoveGroup = null;
    private UIButton m_LoginPoker = null;

    private UINode m_ErrorGroup = null;
    private UIText m_ErrorText = null;

    private UISkin m_Skin = null;

	/// <summary>
	/// Update writes Phase as 1 while the keyboard is up for this node and 0 otherwise. It reads
	/// Phase back to offset the field group and fade the buttons.
	/// </summary>
	private Smoother m_Shift = new Smoother(6f, false);
	/// <summary>
	/// Last seen value of OutOfFocusAndIsTopFocusController, so CheckKb reacts only when that value
	/// changes.
	/// </summary>
	private bool m_PrevOutOfFocus = true;

    /// <summary>
    /// Set at the end of CreateView. It gates the layout work in Update and lets UpdateErrorMessage
    /// build the form lazily.
    /// </summary>
    private bool m_ViewCreated = false;

    /// <summary>
    /// Order: stop table loading and coroutines, destroy the other menus and dialogs, log out,
    /// disconnect and clear requests, then attach a new login node. _AutoLogin can only switch
    /// Account.AutoLogin off: true &amp;&amp; false gives false, but a stored false stays false
    /// even when _AutoLogin is true. _Quit goes to both DoLogout and Disconnect.
    /// </summary>
    public static void Instantiate(bool _AutoLogin, bool _Quit)
    {
        TableManager.instance.StopLoadingTable();

        Print.Log("MenuLogin Instantiate: Autologin = " + _AutoLogin);

        MultiviewManager.instance.StopAllCoroutines();
        MenuMain.DestroyInstance();
        MenuStore.DestroyInstance();
        MenuFriends.DestroyInstance();
        MenuSignals.DestroyInstance();
        MenuHelp.DestroyInstance();
        MenuSettings.DestroyInstance();
        MenuProfile.DestroyInstance();
        MenuQuests.DestroyInstance();
        MenuTournaments.DestroyInstance();
        MenuLobby.DestroyInstance();
        UIMultiviewTutorial.KillTutorial(true);
        UIDialogShop.DestroyInstance();
        UIBlurredLoader.DestroyInstance();
        UINotification.Reset();

        Account.AutoLogin = Account.AutoLogin && _AutoLogin;
        Account.instance.DoLogout(_Quit);
        Account.instance.Status = AccountStatus.Disconnect;

        GameClient.instance.Disconnect(_Quit);
        GameClient.instance.ClearRequests(true);

        // The old splash is removed before the new node attaches. OnAttachView or the caller
        // (Relogin, LoginCancelled) may put up a new one.
        UISplash.HardRemove();

        MenuUtils.DetachAllAndAttachNew<MenuLogin>(MultiviewSlot.TopLeft);

        GoogleAnalitics.TrackScreen("MenuLogin");
    }

    /// <summary>
    /// Sets the stop flag before Instantiate, so the new node does not log in by itself. It then
    /// covers that node with a splash and a one-button dialog. The button removes the splash,
    /// clears the flag and instantiates again, so the second node runs the default workflow. _Error
    /// is a localization key: it is passed through Language.Get for display and logged raw.
    /// </summary>
    public static void Relogin(string _Error = "MESSAGES_EVENT_CROSSLOGIN_TEXT")
    {
        m_StopDefaultLoginType = true;
        Instantiate(true, false);

        UISplash.Instantiate();

        System.Action _LoginButton = () =>
        {
            UISplash.DestroyInstance(false);
            m_StopDefaultLoginType = false;
            Instantiate(true, false);
        };

        UIContentButton[] _Buttons = new UIContentButton[1]
        {
            new UIContentButton() {
                Text = Language.Get("MESSAGES_EVENT_CROSSLOGIN_BUTTON"),
                Delegate = _LoginButton 
            }
        };

        UIDialogText.Instantiate("CROSSLOGIN", Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE"), Language.Get(_Error), _Buttons, UIPriority.Splash, false, false);

        StatisticManager.LogErrorMessage(_Error);
    }

    /// <summary>
    /// Same flow as Relogin, with the cannot-connect message key.
    /// </summary>
    public static void ConnectionFailedDialog()
    {
        Relogin("ERROR_CANT_CONNECT_TO_SERVER");
    }

    bool StopDefaultLogin
    {
        get
        {
            return m_StopDefaultLoginType;
        }
    }

    /// <summary>
    /// Adds Input to the base events so OnProcessEvent receives key presses, which the Escape
    /// handling needs.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get
        {
            return base.SupportEvents | UIEventType.Input;
        }
    }

    public static float InitTime
    {
        get { return m_InitTime; }
    }

    /// <summary>
    /// Manual builds the form at once. Auto and OnlyAuto show a splash and start
    /// LoginManager.AutoLogin. Under Auto the form only appears when UpdateErrorMessage builds it
    /// after a failure. Under OnlyAuto it is never built here; LoginCancelled shows a dialog
    /// instead.
    /// </summary>
    public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
    {
        base.OnAttachView(_Slot, _Group);

        Print.Log("MenuLogin::OnAttachView");

        if (!m_StopDefaultLoginType)
        {
            if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.Manual)
            {
                CreateView();
            }

            if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.Auto || LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.OnlyAuto)
            {
                UISplash.Instantiate();
                CommonLogin(LoginManager.Instance.AutoLogin());
            }
        }
    }

    /// <summary>
    /// Detaching destroys the GameObject, so a node is never reused; Instantiate always attaches a
    /// new one.
    /// </summary>
    public override void OnDetachView()
    {
        base.OnDetachView();

		GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Escape is consumed and offers to exit the app. A touch-down while this node owns the
    /// keyboard and input is not done stops editing in both fields and hides the keyboard, so
    /// tapping elsewhere dismisses it. The touch event is not consumed.
    /// </summary>
    public override void OnProcessEvent(UIEvent _Event)
    {
        base.OnProcessEvent(_Event);

        if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
        {
			Print.LogError("Catch escape");
            MenuUtils.TryExitFromApp();
			UseEvent(_Event);
        }

        if (_Event.Type == UIEventType.TouchDown && !OutOfFocusAndIsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID) && !UIKeyboard.Instance.Done)
        {
            if (m_PassTF.IsNotNULL() && m_PassTF.IsEditing)
            {
                m_PassTF.StopEditing();
            }
            if (m_LoginTF.IsNotNULL() && m_LoginTF.IsEditing)
            {
                m_LoginTF.StopEditing();
            }
            UIKeyboard.Instance.Hide();
        }
    }

    /// <summary>
    /// Only the node over the viewport is created here; the form content comes later from
    /// CreateView.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        Create(UICamera.viewPort);
    }

    /// <summary>
    /// References are cleared and unused assets unloaded so the login skin can be released.
    /// m_LoginTF and m_PassTF stay set, so the final CheckKb can still stop editing them and hide
    /// the keyboard if focus has changed.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();
        m_MoveGroup = null;
        m_LoginGroup = null;
        m_LoginPoker = null;
        m_LoginSocial = null;
        m_LoginGuest = null;
        m_ErrorGroup = null;
        m_ErrorText = null;
        m_Skin = null;
        Resources.UnloadUnusedAssets();
        CheckKb();
    }

    private void Update()
    {
		// Runs every frame, even before the view exists.
		CheckKb();
		
		if (m_ViewCreated)
		{
			// While any dialog is active, the layout stays where it was.
			if (DialogManager.instance.IsAnyDialogActive)
			{
				return;
			}
			
			// Phase becomes 1 only when the keyboard is not done, has a visible height, and
			// belongs to this node or to no node.
			m_Shift.Phase = 
				!UIKeyboard.Instance.Done && 
					UIKeyboard.Instance.Rect.height > 0f &&
					UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID) ? 1f : 0f;
			
			// At phase 0 this gives 397, matching the field group's created y. At phase 1 the
			// group rises by half the node height, with a floor of 70. For example, height 600
			// gives 397 - 300 = 97, and height 768 gives 13, which is raised to 70.
			float _Shift = Mathf.Max(70f, 397f - m_Shift.Phase * RectInLCS.height * 0.5f);
			
			if (m_MoveGroup.IsNotNULL())
			{
				m_MoveGroup.Offset = new Vector2(0f, _Shift);
			}
			if (m_LoginGroup.IsNotNULL())
			{
				// The button group fades as the keyboard rises. Its buttons are enabled only when
				// Phase is exactly 0, so a faded button cannot be pressed.
				m_LoginGroup.Color = new Color(1f, 1f, 1f, 1f - m_Shift.Phase);
			}
			if (m_LoginSocial.IsNotNULL())
			{
				m_LoginSocial.Condition = m_Shift.Phase == 0f;
			}
			if (m_LoginGuest.IsNotNULL())
			{
				m_LoginGuest.Condition = m_Shift.Phase == 0f;
			}
		}
	}

	/// <summary>
	/// When this node first becomes out of focus, both fields stop editing. The keyboard is hidden
	/// only if this node is top focus controller and owns the keyboard. Separately, on every call,
	/// a keyboard that reports Done and belongs to this node is hidden.
	/// </summary>
	private void CheckKb()
	{
		if (m_PrevOutOfFocus != OutOfFocusAndIsTopFocusController())
		{
			m_PrevOutOfFocus = OutOfFocusAndIsTopFocusController();
			if (m_PrevOutOfFocus)
			{
				if (m_LoginTF.IsNotNULL())
				{
					m_LoginTF.StopEditing();
				}
				if (m_PassTF.IsNotNULL())
				{
					m_PassTF.StopEditing();
				}
				if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
				{
					UIKeyboard.Instance.Hide();
				}
			}
		}

        if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID) && UIKeyboard.Instance.Done)
        {
            UIKeyboard.Instance.Hide();
        }
	}

    /// <summary>
    /// Does nothing under OnlyAuto. Otherwise it builds the form if needed. A null or empty error
    /// hides the error group; any other text shows the group with that text. CreateView calls it
    /// with an empty string so the group starts hidden.
    /// </summary>
    private void UpdateErrorMessage(string _Error)
    {
        if (LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
        {
            if (!m_ViewCreated) CreateView();

            if (!string.IsNullOrEmpty(_Error))
            {
                if (m_ErrorGroup.IsNotNULL())
                {
                    m_ErrorGroup.gameObject.SetActive(true);
                }
                if (m_ErrorText.IsNotNULL())
                {
                    m_ErrorText.Text = _Error;
                }
            }
            else if (m_ErrorGroup.IsNotNULL())
            {
                m_ErrorGroup.gameObject.SetActive(false);
            }
        }
    }

    private void LoginSplash()
    {
        // The splash's progress range targets LOGIN_PROGRESS_LIMIT, so the network phase fills
        // only the first half of the bar.
        UISplash.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
        UISplash.SetProgressRange(LOGIN_PROGRESS_LIMIT, 3f, 0.1f);
    }

    private void PokerLogin()
    {
        // Uses the last committed field values, not whatever is still being typed.
        CommonLogin(LoginManager.Instance.PokerLogin(m_Login, m_Password));
    }

    private void GuestLogin()
    {
        CommonLogin(LoginManager.Instance.GuestLogin());
    }

    private void SocialLogin()
    {
        CommonLogin(LoginManager.Instance.SocialLogin());
    }

    /// <summary>
    /// Each login path ends here, with the splash shown first. Success runs LoginCheckUpdate and
    /// LoginSuccess, so an update offer appears while navigation goes on. Under OnlyAuto the fail
    /// handler keeps the splash: LoginFailed, through LoginCancelled, has just re-instantiated the
    /// screen with a new splash behind its dialog, and destroying it would remove that one.
    /// </summary>
    private void CommonLogin(Promise<ResponseArgs> _LoginPromise)
    {
        Print.Log("Common login");

        LoginSplash();
        _LoginPromise.OnFail(s =>
        {
            LoginFailed(s);
            if (LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
            {
                UISplash.DestroyInstance(false);
            }
        });
        _LoginPromise.OnCancel(s =>
        {
            // A cancel can arrive after this screen was destroyed, or for a login replaced by a
            // newer one, so the handler does nothing in those cases.
            if (this.IsNULL() || s == LoginManager.LOGIN_REPLACED) return;
            // A null error makes the OnlyAuto dialog fall back to the localized cannot-connect
            // text.
            LoginCancelled(null);
            if (LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
            {
                UISplash.DestroyInstance(false);
            }
        });

        _LoginPromise.OnSuccess(LoginCheckUpdate);
        _LoginPromise.OnSuccess(LoginSuccess);

        _LoginPromise.OnSuccess(() => Print.Log("Login success"));
        _LoginPromise.OnFail(s => Print.LogError("Login fail: " + s));
        _LoginPromise.OnCancel(s => Print.LogError("Login cancel: " + s));
    }

    /// <summary>
    /// Shows a dialog only when the response carries a non-empty UpdatePath. For an essential
    /// update, both buttons quit the app, and Update opens the URL first. Otherwise both buttons
    /// just close the dialog. dialog is declared before assignment so the button lambdas can
    /// capture the instance that Instantiate returns.
    /// </summary>
    private void LoginCheckUpdate(ResponseArgs _Response)
    {
        if (_Response != null && !string.IsNullOrEmpty(_Response.UpdatePath) )
        {
            UIDialogModal dialog = null;
            dialog = UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("LOGIN_NEW_VERSION_TITLE"), Utility.StringFormat(Language.Get(_Response.EssentialUpdate ? "LOGIN_NEW_VERSION_ESSENTIAL_TEXT" : "LOGIN_NEW_VERSION_TEXT"), AppConfig.LOCALIZED_TITLE_NAME),
                new[] {
                    new UIContentButton(){ Text = Language.Get("MENU_BASE_OPENURL_CANCEL"), Delegate = () =>
                        {
							if (_Response.EssentialUpdate)
							{
								Application.Quit();
							}
							else
							{
                            	dialog.Remove(false);
							}
                        }
                    },
					new UIContentButton(){ Text = Language.Get("UPDATE"), Type = UIContentButton.ButtonType.Positive, Delegate = () =>
						{
							Application.OpenURL(_Response.UpdatePath);
							if (_Response.EssentialUpdate)
							{
								Application.Quit();
							}
							else
							{
								dialog.Remove(false);
							}
						}
					}
				},
                false, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);
        }
    }

    /// <summary>
    /// A null response or null Tables is logged and ends here, with no navigation. Otherwise the
    /// tables are copied into a new list, which must be non-null for the foreach in
    /// TryJoinTableOrOpenMainMenu.
    /// </summary>
    private void LoginSuccess(ResponseArgs _Response)
    {
		if (_Response == null)
		{
			Print.LogError("LoginSuccess: _Response is null!");
			return;
		}

        if (_Response.Tables == null)
        {
			Print.LogError("LoginSuccess: _Response.Tables is null!");
            return;
        }

        TryJoinTableOrOpenMainMenu(new List<TableInfo>(_Response.Tables));

        ChartBoostManager.Show(ChartBoostManager.BootupAd);
    }

    /// <summary>
    /// LoginCancelled runs first and only acts under OnlyAuto, where UpdateErrorMessage then does
    /// nothing. Message mapping: null or empty gives the localized cannot-connect text;
    /// USER_CANCELLED_LOGIN gives empty, which hides the error; any other error is shown as is.
    /// Metrics receive the raw error, or an empty string for null.
    /// </summary>
    private void LoginFailed(string _Error)
    {
        LoginCancelled(_Error);

        UpdateErrorMessage(string.IsNullOrEmpty(_Error) ? 
			Language.Get("ERROR_CANT_CONNECT_TO_SERVER") : _Error == USER_CANCELLED_LOGIN ?
			string.Empty : _Error);
        
		MetricsManager.instance.Send(
			MetricsEventType.LOGIN_ERROR,
            new Dictionary<string, string> { { "text", _Error ?? string.Empty } });

        StatisticManager.LogApplicationLoaded("login");
    }

    /// <summary>
    /// Only acts under OnlyAuto. It re-instantiates with the stop flag set, then shows the
    /// crosslogin dialog with a retry button (same as Relogin) and a guest button. The guest button
    /// clears the flag and starts GuestLogin on this instance without re-instantiating. The
    /// statistic always logs the cannot-connect key, whatever _Error holds.
    /// </summary>
    private void LoginCancelled(string _Error = null)
    {
        Print.Log("[MenuLogin] Login cancelled " + _Error);
        if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.OnlyAuto)
        {
            m_StopDefaultLoginType = true;
            Instantiate(true, false);
            UISplash.Instantiate();

            System.Action _LoginButton = () => 
            { 
                UISplash.DestroyInstance(false);
                m_StopDefaultLoginType = false;
                Instantiate(true, false);
            };
            System.Action _GuestButton = () =>
            {
                m_StopDefaultLoginType = false;
                GuestLogin();
            };
            UIContentButton[] _Buttons = new UIContentButton[2]
            {
                new UIContentButton() { 
                    Text = Language.Get("MESSAGES_EVENT_CROSSLOGIN_BUTTON"), 
                    Delegate = _LoginButton 
                },
                new UIContentButton() { 
                    Text = Language.Get("LOGIN_GUEST"), 
                    Delegate = _GuestButton
                }
            };

            UIDialogText.Instantiate(
                "CROSSLOGIN",
                Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE"),
                _Error ?? Language.Get("ERROR_CANT_CONNECT_TO_SERVER"),
                _Buttons,
                UIPriority.Splash,
                false,
                false);

            StatisticManager.LogErrorMessage("ERROR_CANT_CONNECT_TO_SERVER");
        }
    }

    /// <summary>
    /// Returns false only for unsupported tables; every supported table returns true. With full
    /// info, the table is played if the account sits at it or it is single, and observed otherwise.
    /// Without full info it is observed with the extra flag set. The caller here always passes
    /// true.
    /// </summary>
    private bool TryJoinTable(TableInfo _Table, bool _HasFullInfo)
    {
        if (!TableManager.instance.IsSupport(_Table))
        {
            return false;
        }

        if (_HasFullInfo)
        {
            if (_Table.HasPlayer(Account.instance.ID) || _Table.IsSingle)
            {
                TableManager.instance.Play(_Table);
            }
            else
            {
                TableManager.instance.Observe(_Table);
            }
        }
        else
        {
            TableManager.instance.Observe(_Table, null, null, true);
        }

        return true;
    }

    /// <summary>
    /// Detaches every view, which also destroys this login node through OnDetachView. It then loads
    /// the default views and, once the splash is gone, handles the tables. The null-tolerant count
    /// in the log does not cover the foreach, which needs a non-null list.
    /// </summary>
    private void TryJoinTableOrOpenMainMenu(List<TableInfo> _Tables)
    {
        Print.Log("Detach menu login");
        Print.Log("Find tables in login packet: " + (_Tables != null ? _Tables.Count : 0));

        MultiviewManager.instance.DetachAllViews();

        MultiviewManager.instance.InstantiateDefaultViews((_Progress) =>
        {
            // Maps view-loading progress onto the upper half of the bar. For example, 0.4 gives
            // 0.5 + 0.4 * 0.5 = 0.7.
            UISplash.SetProgressRange(LOGIN_PROGRESS_LIMIT + _Progress * LOGIN_PROGRESS_LIMIT, 1f, -1f);
            return new WaitForSeconds(0.1f);
        }, () =>
        {
            UISplash.DestroyInstance(true, () =>
            {
                Print.Log("MenuLogin splash remove");

                bool _NeedRemoveFromQueue = false;

                // The first supported table is joined, and every table after it is left.
                // Unsupported tables before it are neither joined nor left. For example, with [A
                // unsupported, B, C], A is skipped, B is joined and C is left.
                foreach (TableInfo _Table in _Tables)
                {
                    if (!_NeedRemoveFromQueue)
                    {
                        _NeedRemoveFromQueue = TryJoinTable(_Table, true);
                    }
                    else
                    {
                        TableManager.instance.Leave(_Table, null);
                    }
                }

                // The lottery event fires only when no table was joined, no tutorial is running,
                // the daily bonus is unavailable or absent, and the prize is positive. The prize
                // is then reset to 0 so it is not shown again.
                if (!_NeedRemoveFromQueue && !UIMultiviewTutorial.TutorialInProgress())
                {
                    if (RemoteConfig.DailyBonusUnavailable || Account.instance.DailyBonusInfo == null)
                    {
                        if (Account.instance.LotteryPrize > 0)
                        {
                            EventSink.InvokeEverydayLottery(new EverydayLotteryEventArgs(
                                false,
                                System.DateTime.Now,
                                0ul,
                                (long)Account.instance.LotteryPrize,
                                Language.Get("MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT")));
                            Account.instance.LotteryPrize = 0;
                        }
                    }
                }

                StatisticManager.LogApplicationLoaded("main_menu");

                // Only here, after views and tables are handled, does the account status become
                // Logged and the load time get recorded.
                Account.instance.Status = AccountStatus.Logged;
                m_InitTime = Time.realtimeSinceStartup;
                Print.LogError("Loading time: " + m_InitTime);
            });
        });
    }

    /// <summary>
    /// Removes the splash and takes keyboard focus before building. Layout from the top: title, a
    /// button group at y 67 with social and guest buttons, then a field group at y 397 with the
    /// email and password fields, forgot, register and login buttons, and the error block. It ends
    /// by enabling or disabling the login button and hiding the error group.
    /// </summary>
    private void CreateView()
    {
        UISplash.HardRemove();
        BecomeFocusController();

        m_Skin = Resources.Load("Skins/Login", typeof(UISkin)) as UISkin;
        if (m_Skin == null)
        {
            Print.LogError("Cant load skin for login");
        }

        if (m_Skin != null)
        {
            UIRender.ValidateSkin(m_Skin, false);
        }

        m_Login = Account.instance.Login;

        // Create background
        UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main).IgnoreEvents = true ;

        UIText.Create(this, "title", new Rect(0f, 12f, RectInLCS.width, 70f), Language.Get("LOGIN_TITLE"), m_Skin.GetStyle("menu_login_title"), false);

        // Create first group
        m_LoginGroup = UINode.Create(this, "login_buttons", new Rect(0f, 67, RectInLCS.width, 324f), false);
        {
            const float _LeftButtonWidth = 231f;
            const float _RightButtonWidth = 261f;
            const float _SocialButtonBias = -262f;

            ILoginInterfaceProvider _LoginProvider =  SocialManager.Instance as ILoginInterfaceProvider;

            string _FacebookButtonLabel = _LoginProvider != null ? _LoginProvider.LoginLabel : string.Empty;

            string _GuestButtonLabel = Language.Get("LOGIN_GUEST");
            UIStyle _Style = UIRender.GetStyle("button_login_label");
            RectOffset _Padding = _Style.Padding;
            // The label area is the button size minus the style padding. _RightButtonWidth is used
            // as the height of both button rects.
            float _Width1 = _LeftButtonWidth - _Padding.horizontal;
            float _Height1 = _RightButtonWidth - _Padding.vertical;

            UIStyle _LabelFacebookStyle = _Style.GetFitStyle(_FacebookButtonLabel, _Width1, _Height1);
            UIStyle _LabelGuestStyle = _Style.GetFitStyle(_GuestButtonLabel, _Width1, _Height1);
            // The smaller of the two fitted font sizes is kept, so both labels share one style and
            // size.
            _Style = _LabelFacebookStyle.FontSize < _LabelGuestStyle.FontSize ? _LabelFacebookStyle : _LabelGuestStyle;

            Rect _FacebookButtonRect = new Rect(RectInLCS.width * 0.5f + _SocialButtonBias + 6f + 15f, 45f, _LeftButtonWidth, _RightButtonWidth);
            // The social button and its bonus sticker exist only when SocialManager.Instance
            // implements ILoginInterfaceProvider; otherwise the social label is empty and unused.
            if(_LoginProvider != null)
            {
                m_LoginSocial = UIButton.Create(m_LoginGroup, "button_social", _FacebookButtonRect, true, true, false, string.Empty,
                            (_GroupNode) =>
                            {
                                UIImage.Create(_GroupNode, "button_social_icon", _GroupNode.RectInLCS, m_Skin.GetStyle(_LoginProvider.LoginIcon));
                                UIText.Create(_GroupNode, "button_social_label", _GroupNode.RectInLCS, _FacebookButtonLabel, _Style, false);
                            }, 
                            _LoginProvider.LoginButton, 
                            SocialLogin);

                // A non-zero bonus adds a sticker left of the social button, with three text lines
                // stacked at y 0, 56 and 91 inside the sticker's padding.
                if (SocialManager.Instance.Bonus != 0)
                {
                    UIStyle _StickerStyle = m_Skin.GetStyle("facebook_bonus_sticker");
                    UIStyle _SmallTextStyle = m_Skin.GetStyle("facebook_bonus_small_text");
                    UIStyle _BigTextStyle = m_Skin.GetStyle("facebook_bonus_big_text");
                    UIStyle _BonusTextStyle = m_Skin.GetStyle("facebook_bonus_bonus_text");
                    string _Bonus = Utility.ToDisplayCurrencyString(SocialManager.Instance.Bonus, false, false, false, true);

                    UISize _StickerSize = _StickerStyle.SpriteSize;

                    const float _StickerBias = -233f + 62f;
                    UIImage.Create(m_LoginGroup, "bonus_sticker", new Rect(RectInLCS.width * 0.5f + _SocialButtonBias + _StickerBias, 36f, _StickerSize.width, _StickerSize.height), _StickerStyle);
                    UIText.Create(m_LoginGroup, "bonus_text1", _StickerStyle.Padding.Remove(new Rect(RectInLCS.width * 0.5f + _SocialButtonBias + _StickerBias, 0f, _StickerSize.width, _StickerSize.height)),
                        Language.Get("LOGIN_FACEBOOK_BONUS_TEXT1"), _SmallTextStyle, false);
                    UIText.Create(m_LoginGroup, "bonus_text2", _StickerStyle.Padding.Remove(new Rect(RectInLCS.width * 0.5f + _SocialButtonBias + _StickerBias, 56f, _StickerSize.width, _StickerSize.height)),
                        _Bonus, _BonusTextStyle, false);
                    UIText.Create(m_LoginGroup, "bonus_text3", _StickerStyle.Padding.Remove(new Rect(RectInLCS.width * 0.5f + _SocialButtonBias + _StickerBias, 91f, _StickerSize.width, _StickerSize.height)),
                        Language.Get("LOGIN_FACEBOOK_BONUS_TEXT2"), _BigTextStyle, false);
                }
            }

            Rect _PokerButtonRect = new Rect(RectInLCS.width * 0.5f - 9f + 6f + 15f, 45f, _LeftButtonWidth, _RightButtonWidth);

            // Without a social provider, the guest button moves to the midpoint of the two slots.
            // With width W, the slots sit at W/2 - 241 and W/2 + 12, so x = W/2 - 114.5. The
            // 231-wide button is then centered at W/2 + 1.
            m_LoginGuest = UIButton.Create(m_LoginGroup, "button_guest", _LoginProvider != null ? _PokerButtonRect : new Rect((_PokerButtonRect.x + _FacebookButtonRect.x)/2, 45f, _LeftButtonWidth, _RightButtonWidth), true, true, false, string.Empty,
                (_GroupNode) =>
                {
                    UIImage.Create(_GroupNode, "button_guest_icon", _GroupNode.RectInLCS, m_Skin.GetStyle("button_login_guest_icon"));
                    UIText.Create(_GroupNode, "button_guest_label", _GroupNode.RectInLCS, _GuestButtonLabel, _Style, false);
                }, 
                UIRender.GetStyle("button_login_guest"), 
                GuestLogin);
        }

        //:Create second group with editable fields
        m_MoveGroup = UINode.Create(this, "move_group", new Rect(0f, 397f, RectInLCS.width, 230f), false);

        // The two-line background sits under both fields: the login field at y 18 and the password
        // field at y 78, each 53 high.
        UIImage.Create(m_MoveGroup, "fields_image", new Rect(RectInLCS.width*0.5f - 242f,  18f, 481f, 112f), m_Skin.GetStyle("textfield_two_lines"));

        m_LoginTF = UITextField.Create(
			m_MoveGroup, "fields_login", 
			new Rect(RectInLCS.width * 0.5f - 242f, 18f, 480f, 53f), 
			m_Login, 
			Language.Get("LOGIN_EMAIL"),
			UIRender.GetStyle("textfield_email"),
			255,
            true,
			UIKeyboardType.Email,
            true);
		
        m_PassTF = UIPassField.Create(
			m_MoveGroup, "fields_password", 
			new Rect(RectInLCS.width * 0.5f - 242f, 78f, 480f, 53f), 
			m_Password, 
			Language.Get("LOGIN_PASSWORD"),
			UIRender.GetStyle("textfield_password"),
			255, 
            true,
			UIKeyboardType.Password);
		
		// Starting to edit one field stops the other, so only one field edits at a time.
		m_LoginTF.BeginChanges += () =>
		{
			if (m_PassTF.IsNotNULL())
			{
				m_PassTF.StopEditing();
			}
		};

		m_PassTF.BeginChanges += () =>
		{
			if (m_LoginTF.IsNotNULL())
			{
				m_LoginTF.StopEditing();
			}
		};

        // Committed text is stored and the login button's enabled state is checked again.
        m_LoginTF.OnCommitChanges += (_Text) =>
        {
            m_Login = _Text;
            UpdateLoginCondition();
        };
        m_PassTF.OnCommitChanges += (_Text) =>
        {
            m_Password = _Text;
            UpdateLoginCondition();
        };

        // Confirming the email moves to the password field. Confirming the password submits only
        // if the login button is currently enabled.
        m_LoginTF.ConfirmChanges += () => 
        { 
            m_LoginTF.StopEditing();
            m_PassTF.BeginEditing(); 
        };
        m_PassTF.ConfirmChanges += () => 
        { 
            m_PassTF.StopEditing(); 
            if (m_LoginPoker.Condition)
            {
                PokerLogin();
            }
        };

        // Focus is reset only while this node is top focus controller and owns the keyboard.
        m_LoginTF.OnRevertChanges += (_Text) =>
        {
            if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
            {
                ResetHotControlAndFocusControl();
            }
        };
        m_PassTF.OnRevertChanges += (_Text) =>
        {
            if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
            {
                ResetHotControlAndFocusControl();
            }
        };

        // Next-control moves between the two fields in a cycle: email to password, password back
        // to email.
        m_LoginTF.GotoNextControl += () => 
        {
            m_PassTF.BeginEditing();
        };
        
        m_PassTF.GotoNextControl += () => 
        {
            m_LoginTF.BeginEditing();
        };

        UIButton.Create(m_MoveGroup, "button_forgot", new Rect(RectInLCS.width * 0.5f + 259f, 73f, 202f, 52f), Language.Get("LOGIN_FORGOT_PASSWORD"),
            UIRender.GetStyle("button_forgot_password"),
            () =>
            {
                UIDialogResetPassword.Instantiate();
            }, UIButtonHoverModificator.DarkeningEffect);

        UIButton.Create(m_MoveGroup, "button_register", new Rect(RectInLCS.width * 0.5f - 5f + 15f, 154f, 228f, 51f), true, false, false, 
            Language.Get("LOGIN_REGISTER_BUTTON"), UIRender.GetStyle("dialog_button_neutral"),
            () =>
            {
                MenuRegister.Instantiate();
            });

        m_LoginPoker = UIButton.Create(m_MoveGroup, "button_login", new Rect(RectInLCS.width * 0.5f - 248f - 5f + 15f, 154f, 228f, 51f), true, false, false,
            Language.Get("LOGIN_LOGIN_BUTTON"), UIRender.GetStyle("dialog_button_positive"),
            PokerLogin);

        // Error group
        m_ErrorGroup = UINode.Create(m_MoveGroup, "error_group", new Rect(RectInLCS.width * 0.5f - 473f, 0f, 227f, 142f), false);
        // The error block is 227 by 142, left of the fields: the icon takes its sprite height at
        // the top and the label fills the rest.
        UIStyle _ErrorStyle = m_Skin.GetStyle("error_icon");
        UIImage.Create(m_ErrorGroup, "error_icon", new Rect(0f, 0f, 227f, _ErrorStyle.SpriteSize.height), _ErrorStyle);
        m_ErrorText = UIText.Create(m_ErrorGroup, "error_label", new Rect(0f, _ErrorStyle.SpriteSize.height, 227f, 142f - _ErrorStyle.SpriteSize.height), string.Empty, m_Skin.GetStyle("error_label"), false);

        m_ViewCreated = true;

        // Runs after m_ViewCreated is set, so the UpdateErrorMessage call below does not build the
        // view again.
        UpdateLoginCondition();
        UpdateErrorMessage(string.Empty);
    }

    /// <summary>
    /// The login button is enabled only when both values are non-empty and the login passes the
    /// email check. A disabled button is drawn at 0.7 alpha. For example, a valid email with an
    /// empty password leaves it disabled.
    /// </summary>
    private void UpdateLoginCondition()
    {
        bool _ValidLoginAndPassword = !string.IsNullOrEmpty(m_Login) && !string.IsNullOrEmpty(m_Password) && Utility.IsEmailAddressValid(m_Login);
        if (m_LoginPoker.IsNotNULL())
        {
            m_LoginPoker.Condition = _ValidLoginAndPassword;
            m_LoginPoker.Color = _ValidLoginAndPassword ? Color.white : new Color(1, 1, 1, 0.7f);
        }
    }
}
