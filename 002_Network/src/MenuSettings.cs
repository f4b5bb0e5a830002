/*
 * Opens the settings page either as a modal panel or, when no panel is created, as a menu view in
 * the TopLeft slot. The static fields keep the one dialog and the one view alive between calls, so
 * the view is built once and only re-attached later.
 */
using UnityEngine;

[AddComponentMenu( "Scripts/Menu/Settings" )]
public class MenuSettings : MenuBase
{
	private static UIDialogModal m_DialogInstance = null;
	private static MenuSettings m_MenuInstance = null;
	
	//=============================================================================	
	public static void Preload()
	{
		Instantiate( true );
	}
	
	public static void Instantiate( bool _Preload = false )
	{
		DestroyDialog();
		
		// Close callback for the panel content; it removes whatever dialog is current when it
		// runs.
		System.Action close = () =>
			{
				if( UINode.IsNotNULL( m_DialogInstance ) )
				{
					m_DialogInstance.Remove( false );
				}
			};
		UIDialogModal.CreateContentMethod create = ( Rect _DialogRect ) => { return UISettings.Create( null, "settings", _DialogRect, close ); };
		
		try
		{
			m_DialogInstance = MenuBase.TryInstantiatePanel( create, UIMenuBar.MenuKind.Settings );
			
			// A null result means no panel was made, so settings appear as a full menu view
			// instead.
			if ( UINode.IsNULL( m_DialogInstance ) )
			{
				if ( UINode.IsNULL( m_MenuInstance ) )
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuSettings>( MultiviewSlot.TopLeft );
					// Preload is passed on to UISettings; Preload() reaches here with true.
					m_MenuInstance.Create( _Preload );
				}
				else
				{
					MenuUtils.AttachView( MultiviewSlot.TopLeft, m_MenuInstance );
				}
				
				GoogleAnalitics.TrackScreen( "MenuSettings" );
			}
		}
		catch ( System.NullReferenceException e)
		{
			Print.LogException(e);
		}
	}
	
	//-----------------------------------------------------------------------------	
	public static bool HasDialog()
	{
		return UINode.IsNotNULL( m_DialogInstance );
	}
	
	//-----------------------------------------------------------------------------
	public static void DestroyDialog()
	{
		if ( UINode.IsNotNULL( m_DialogInstance ) )
		{
			m_DialogInstance.Remove( false );
		}
	}
	
	//-----------------------------------------------------------------------------
	public static void DestroyInstance()
	{
		if ( UINode.IsNotNULL( m_MenuInstance ) )
		{
			m_MenuInstance.Remove( -1.0f );
		}
	}
	
	public override string Title
	{
		get
		{
			return Language.Get( "SETTINGS_MENU_TITLE" );
		}
	}
	
	public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Settings; } }
	
	//-----------------------------------------------------------------------------
	private void Create( bool _Preload )
	{
		base.OnCreateMenu();
		// Closing this view goes back to the main menu.
		UISettings.Create( m_BeforeAdNode, "settings", MenuUtils.STANDART_PAGES_VIEW, MenuMain.Instantiate, _Preload );
	}
}
