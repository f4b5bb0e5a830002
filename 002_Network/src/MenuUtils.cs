/*
 * Static helpers for page layout rects, for creating and attaching views in multiview slots, for
 * sign-in and exit dialogs, and for checking what a slot holds. CreateAndAttachView and AttachView
 * force the slot to TopLeft when Account.instance.EnableMultiview is off; DetachAllAndAttachNew
 * uses the slot as given.
 */
using System;

using UnityEngine;

public class MenuUtils
{
	public static Rect FULLSCREEN_PAGE_VIEW_SD { get { return new Rect(0.0f, 20.0f, UICamera.viewPort.width, UICamera.viewPort.height - 20.0f); } }
	public static Rect FULLSCREEN_PAGE_VIEW_HD { get { return new Rect(0, 84.0f, UICamera.viewPort.width, UICamera.viewPort.height - 84.0f); } }

	/// <summary>
	/// Extra screen height above 640 is split evenly above and below the view: a height of 740
	/// gives y = 104 + 50 = 154.
	/// </summary>
	public static Rect STANDART_PAGES_VIEW { get { return new Rect(28.0f, 104.0f + Mathf.Max(0, UICamera.height - 640) * 0.5f, UICamera.width - 56, 525); } }
	public static Rect STANDART_FRAME_VIEW {get {return new Rect(40.0f, 157.0f + Mathf.Max(0, UICamera.height - 640) * 0.5f, UICamera.width - 81, 414);}}
	public static Rect STANDART_FRAME_VIEW_EXT { get { return new Rect(40.0f, 157.0f + Mathf.Max(0, UICamera.height - 640) * 0.5f, UICamera.width - 81, 467); } }

	public static string CreateViewName(MultiviewSlot _Slot, Type _Type)
	{
		// Produces names such as "[TopLeft] MenuStore".
		return string.Format("[{0}] {1}", _Slot, _Type);
	}

	private static T CreateView<T>(MultiviewSlot _Slot) where T : UINode
	{
		return UITools.CreateObject<T>(null, CreateViewName(_Slot, typeof(T)));
	}

	/// <summary>
	/// T is expected to derive from MultiviewNode; otherwise both `as` casts yield null.
	/// </summary>
	public static T CreateAndAttachView<T>(MultiviewSlot _Slot, bool _Switch = true) where T : UINode
	{
		if (!Account.instance.EnableMultiview)
			_Slot = MultiviewSlot.TopLeft;

		MultiviewNode view = CreateView<T>(_Slot) as MultiviewNode;
		MultiviewManager.instance.AttachViewToSlot(_Slot, view);

		if (_Switch)
			MultiviewManager.instance.SwitchToView(_Slot);

		return view as T;
	}

	/// <summary>
	/// Clears every slot first, then attaches and switches to the new view.
	/// </summary>
	public static T DetachAllAndAttachNew<T>(MultiviewSlot _Slot) where T : UINode
	{
		MultiviewManager.instance.DetachAllViews();

		T view = CreateView<T>(_Slot);
		MultiviewManager.instance.AttachViewToSlot(_Slot, view as MultiviewNode, false);
		MultiviewManager.instance.SwitchToView(_Slot);
		return view;
	}

	public static void AttachView(MultiviewSlot _Slot, MultiviewNode _View, bool _Switch = true)
	{
		if (!Account.instance.EnableMultiview)
			_Slot = MultiviewSlot.TopLeft;

		MultiviewManager.instance.AttachViewToSlot(_Slot, _View, false);

		if (_Switch)
			MultiviewManager.instance.SwitchToView(_Slot);
	}

	/// <summary>
	/// Clears the auth data with the Tango account type before the exit flow.
	/// </summary>
	public static void TryLoginToTango()
	{
		Account.instance.SetAuthData(string.Empty, AccountType.Tango);
		TryExitFromGame();
	}

	/// <summary>
	/// Tango builds go straight to login; others show a confirmation whose texts differ for guests,
	/// and confirming logs out before the login menu opens.
	/// </summary>
	public static void TryExitFromGame()
	{
		if (AppConfig.IS_TANGO)
		{
			MenuLogin.Instantiate(false, true);
		}
		else
		{

			string title = Account.instance.LoginType != AccountType.Guest ? Language.Get("DIALOG_EXIT_TITLE") : Language.Get("DIALOG_EXIT_TITLE_FROM_GUEST");
			string text = Account.instance.LoginType != AccountType.Guest ? Language.Get("DIALOG_SOCIAL_EXIT_TEXT") : Language.Get("DIALOG_SOCIAL_EXIT_TEXT_FROM_GUEST");
			text = Utility.StringFormat(text, AppConfig.PROJECT_NAME, SocialManager.Instance.SocialName);
			string buttonText = Account.instance.LoginType != AccountType.Guest ? Language.Get("DIALOG_EXIT_BUTTON") : Language.Get("DIALOG_EXIT_BUTTON_FROM_GUEST");
			UIDialogText.Instantiate("EXIT_FROM_GAME", title, text,
									 new UIContentButton[] { 
														new UIContentButton() 
												 { 
										Text = buttonText
																, Delegate = () => {
																									   Account.instance.DoLogout(false);
																									   MenuLogin.Instantiate(false, true);
																	} 
																, HotKey = KeyCode.Return
										}
														, },
												 true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);
		}
	}

	/// <summary>
	/// The "no" button has no delegate and only closes the dialog; "yes" or Return quits the
	/// application.
	/// </summary>
	public static void TryExitFromApp()
	{
		UIDialogText.Instantiate("EXIT_FROM_GAME", Language.Get("DIALOG_QUIT_TITLE"), Language.Get("DIALOG_QUIT_TEXT"),
								 new UIContentButton[] { 
														new UIContentButton() 
												 { 
										Text = Language.Get("DIALOG_QUIT_YES")
																, Delegate = () => 
																	{
																		Application.Quit();
																	}
										, HotKey = KeyCode.Return
										},
														new UIContentButton() 
													 { 
										Text = Language.Get("DIALOG_QUIT_NO")
																, Type = UIContentButton.ButtonType.Positive
										}, },
												 true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);
	}

	/// <summary>
	/// Tango builds always show sign-out; otherwise guests see sign-in and every other login type
	/// sees sign-out.
	/// </summary>
	public static string SignText()
	{
		string signtext = string.Empty;

		if (AppConfig.IS_TANGO)
			return Language.Get("MENU_BASE_SIGNOUT");

		switch (Account.instance.LoginType)
		{
			case AccountType.Guest:
				{
					signtext = Language.Get("MENU_BASE_SIGNIN");
					break;
				}
			default:
				{
					signtext = Language.Get("MENU_BASE_SIGNOUT");
					break;
				}
		}

		return signtext;
	}

	public static bool IsTable(MultiviewNode _Node)
	{
		// Tutorial tables are not counted as tables.
		return (_Node is Table) && !(_Node as Table).IsTutorial;
	}

	public static bool IsTournaments(MultiviewNode _Node)
	{
		return (_Node is MenuTournaments);
	}

	public static bool HasTournaments(MultiviewSlot slot)
	{
		MultiviewNode view = MultiviewManager.instance.GetViewInSlot(slot);
		return IsTournaments(view);
	}

	public static bool HasTable(MultiviewSlot slot)
	{
		MultiviewNode view = MultiviewManager.instance.GetViewInSlot(slot);
		return IsTable(view);
	}
}
