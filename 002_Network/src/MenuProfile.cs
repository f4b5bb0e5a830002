/*
 * Opens the player profile either as a modal dialog, when TryInstantiatePanel returns one, or as a
 * full menu view in the top-left slot that is created once and reattached on later calls. The
 * static fields keep that single dialog and view so the static helpers can query or remove them.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Profile")]
public class MenuProfile : MenuBase
{
	private static UIDialogModal m_DialogInstance = null;
	private static MenuProfile m_MenuInstance = null;

	public static void Instantiate(string _AvatarPath = null)
	{
		DestroyDialog();
		
		// Reads the static field when invoked, so it closes whichever dialog is current at that
		// moment.
		Action close = () => { if (m_DialogInstance.IsNotNULL()) { m_DialogInstance.Remove(); } };
		UIDialogModal.CreateContentMethod createContent = (_DialogRect) => { return UIProfile.Create(null, "profile", _DialogRect, close); };
		
		try {
			m_DialogInstance = TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Profile);
			if (m_DialogInstance.IsNULL()) {
				if (m_MenuInstance.IsNULL()) {
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuProfile>(MultiviewSlot.TopLeft);
					m_MenuInstance.Create(_AvatarPath);
				}
				else {
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance);
				}
			}
		}
		catch(NullReferenceException e) {
			Print.LogException(e);
		}

		// A given avatar path is shrunk to the upload size on both sides and sent, whichever way
		// the profile opened.
		if (!string.IsNullOrEmpty(_AvatarPath))
		{
			GameManager.instance.UpdateAvatar(PhotoPicker.shrinkImage(_AvatarPath, AppConfig.UPLOAD_AVATAR_SIZE, AppConfig.UPLOAD_AVATAR_SIZE));
		}
	}

	public static bool HasDialog()
	{
		return m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (m_DialogInstance.IsNotNULL()) {
			m_DialogInstance.Remove();
		}
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL()) {
			m_MenuInstance.Remove();
		}
	}
	
	public override string Title
	{
		get { return Language.Get("PROFILE_MENU_TITLE");}
	}
	
	public override UIMenuBar.MenuKind MenuKind
	{
		get { return UIMenuBar.MenuKind.Other; }
	}

	private void Create(string _AvatarPath)
	{
		OnCreateMenu();
		UIProfile.Create(m_BeforeAdNode, "profile", MenuUtils.STANDART_PAGES_VIEW, MenuMain.Instantiate);
	}
}
