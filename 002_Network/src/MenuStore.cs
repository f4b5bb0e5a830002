/*
 * Opens the store either as a modal dialog or as a menu view in the top-left multiview slot,
 * keeping one static reference to each. Instantiate first removes any existing dialog and then
 * asks MenuBase.TryInstantiatePanel for a dialog. Only when none is returned does it fall back to
 * the menu view, rebuilding it when the giftee changed and otherwise reattaching it and reopening
 * its store page. Preload runs the same path with PageType.None and the preload flag.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Store")]
public class MenuStore : MenuBase
{
	private static UIDialogModal m_DialogInstance = null;
	private static MenuStore m_MenuInstance = null;

	private PlayerInfo m_CurrentGiftee = null;
	private UIStore m_Store = null;

	public static void Preload()
	{
		Instantiate(UIStore.PageType.None, null, null, true);
	}

	public static void Instantiate(UIStore.PageType _Start, StoreItem.Select _Select = null, PlayerInfo _Giftee = null, bool _Preload = false)
	{
		DestroyDialog();

		// Reads the static field when called, so it removes whichever dialog is current at that
		// moment.
		Action close = () => { if (ExtensionUINode.IsNotNULL(m_DialogInstance)) m_DialogInstance.Remove(false); };

		UIDialogModal.CreateContentMethod createMethod = (UnityEngine.Rect _DialogRect) =>
		{
			return UIStore.Create(
				null
			,	"store"
			,	_DialogRect
			,	_Start
			,	_Select
			,	close
			,	_Giftee
			,	false
			);
		};

		try
		{
			m_DialogInstance = MenuBase.TryInstantiatePanel(createMethod, UIMenuBar.MenuKind.Store, true);
			if (ExtensionUINode.IsNULL(m_DialogInstance))
			{
				// Giftees are compared by reference; a different one forces a fresh view.
				if (ExtensionUINode.IsNotNULL(m_MenuInstance) && (m_MenuInstance.m_CurrentGiftee != _Giftee))
				{
					m_MenuInstance.Remove();
					m_MenuInstance = null;
				}

				if (ExtensionUINode.IsNULL(m_MenuInstance))
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuStore>(MultiviewSlot.TopLeft);
					m_MenuInstance.Create(_Start, _Select, _Giftee, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance);
					// The reuse path does not pass _Preload on.
					if (ExtensionUINode.IsNotNULL(m_MenuInstance.m_Store))
						m_MenuInstance.m_Store.Open(_Start, _Select, _Giftee);
				}

				m_MenuInstance.m_CurrentGiftee = _Giftee;

				GoogleAnalitics.TrackScreen("MenuStore");
			}
		}
		catch (NullReferenceException ex)
		{
			Print.LogException(ex);
		}
	}

	public static bool HasDialog()
	{
		return ExtensionUINode.IsNotNULL(m_DialogInstance);
	}

	public static void DestroyDialog()
	{
		if (ExtensionUINode.IsNotNULL(m_DialogInstance))
			m_DialogInstance.Remove(false);
	}

	public static void DestroyInstance()
	{
		if (ExtensionUINode.IsNotNULL(m_MenuInstance))
			m_MenuInstance.Remove();
	}

	public override string Title
	{
		get { return Language.Get("STORE_MENU_TITLE"); }
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get { return UIMenuBar.MenuKind.Store; }
	}

	private void Create(UIStore.PageType _Start, StoreItem.Select _Select, PlayerInfo _Giftee, bool _Preload)
	{
		OnCreateMenu();
		// In the menu view, the store's close action returns to the main menu.
		m_Store = UIStore.Create(m_BeforeAdNode, "store", MenuUtils.STANDART_PAGES_VIEW, _Start, _Select, MenuMain.Instantiate, _Giftee, _Preload);
	}
}
