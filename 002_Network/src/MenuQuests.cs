/*
 * Shows daily quests the same way as the profile menu: as a modal dialog when TryInstantiatePanel
 * returns one, otherwise as a top-left menu view that is built once and reattached later.
 */
using System;

public class MenuQuests : MenuBase
{
	private static UIDialogModal m_DialogInstance = null;
	private static MenuQuests m_MenuInstance = null;

	public static void Preload()
	{
		// Preloading takes the same path as opening, with _Preload set to true.
		Instantiate(true);
	}

	public static void Instantiate(bool _Preload = false)
	{
		// Removes any open quests dialog first, so only one exists at a time.
		DestroyDialog();
		
		Action close = () => { if (m_DialogInstance.IsNotNULL()) { m_DialogInstance.Remove(); } };
		UIDialogModal.CreateContentMethod createContent = (_DialogRect) => { return UIDailyQuests.Create(null, "quests", _DialogRect, close); };
		
		try {
			m_DialogInstance = TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Quests);
			if (m_DialogInstance.IsNULL()) {
				if (m_MenuInstance.IsNULL()) {
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuQuests>(MultiviewSlot.TopLeft);
					m_MenuInstance.Create(_Preload);
				}
				else {
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance);
				}
			}
		}
		catch(NullReferenceException e) {
			// Null references during creation are logged rather than passed on to the caller.
			Print.LogException(e);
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
		get { return Language.Get("DAILY_QUESTS_TITLE");}
	}
	
	public override UIMenuBar.MenuKind MenuKind
	{
		get { return UIMenuBar.MenuKind.Quests; }
	}
	
	private void Create(bool _Preload)
	{
		OnCreateMenu();
		UIDailyQuests.Create(m_BeforeAdNode, "quests", MenuUtils.STANDART_PAGES_VIEW, MenuMain.Instantiate);
	}
}
