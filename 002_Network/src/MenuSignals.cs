/*
 * Opens the messages page, either as a modal panel or as a menu view in the TopRight slot, and
 * reuses one static view across calls. Every Instantiate overload ends in the full one, which
 * removes the current panel and dialog first. In poker HD builds with multiview enabled no panel
 * is tried. When there is no dialog the view is created once, and later calls re-attach it and
 * open the requested page and player on the existing signals control.
 */
using UnityEngine;

[AddComponentMenu( "Scripts/Menu/Signals" )]
public class MenuSignals : MenuBase
{
	private static UIDialogModal m_DialogInstance = null;
	private static MenuSignals m_MenuInstance = null;
	
	private UISignals m_Signals = null;
	
	/// <summary>
	/// With multiview enabled the page is full screen, HD or not, and otherwise a window.
	/// </summary>
	private static UITabbedWindow.ViewMode ViewMode
	{
		get
		{
			if( Account.instance.EnableMultiview )
			{
				return ( AppConfig.IS_HD ) ? UITabbedWindow.ViewMode.HDFullScreen : UITabbedWindow.ViewMode.FullScreen;
			}
			else
			{
				return UITabbedWindow.ViewMode.Window;
			}
		}
	}
	
	//=============================================================================	
	public static void Preload()
	{
		// Preloads with no start page and without switching to the slot.
		Instantiate( UISignals.PageType.None, null, false, true );
	}
	
	public static void Instantiate()
	{
		Instantiate( UISignals.PageType.Messages, null );
	}
	
	public static void Instantiate( PlayerInfo _Player )
	{
		Instantiate( UISignals.PageType.Messages, _Player );
	}
	
	public static void Instantiate( UISignals.PageType _Start )
	{
		Instantiate( _Start, null );
	}
	
	public static void Instantiate( UISignals.PageType _Start, PlayerInfo _Player, bool _Switch = true, bool _Preload = false )
	{
		DestroyDialog();
		System.Action close = () =>
			{
				if( UINode.IsNotNULL( m_DialogInstance ) )
				{
					m_DialogInstance.Remove( false );
				}
			};
		UIDialogModal.CreateContentMethod create = ( Rect _DialogRect ) => { return UISignals.Create( null, "friends", _DialogRect, _Start, _Player, close, ViewMode, _Preload ); };
		
		try
		{
			MenuBase.RemovePanel();
			
			// The panel is skipped only when the build is poker, HD and multiview is enabled, all
			// three at once.
			if( !AppConfig.IS_POKER || !AppConfig.IS_HD || !Account.instance.EnableMultiview)
			{
				m_DialogInstance = MenuBase.TryInstantiatePanel( create, UIMenuBar.MenuKind.Signals );
			}
			
			// When m_DialogInstance is null here, the page is shown as a TopRight view instead.
			if( UINode.IsNULL( m_DialogInstance ) )
			{
				if ( UINode.IsNULL( m_MenuInstance ) )
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuSignals>( MultiviewSlot.TopRight, _Switch );
					m_MenuInstance.Create( _Start, _Player, _Preload );
				}
				else
				{
					MenuUtils.AttachView( MultiviewSlot.TopRight, m_MenuInstance, _Switch );
					// A reused view keeps its signals control, so it is pointed at the requested
					// page and player rather than rebuilt.
					if( UINode.IsNotNULL( m_MenuInstance.m_Signals ) )
					{
						m_MenuInstance.m_Signals.Open( _Start, _Player );
					}
				}
				
				GoogleAnalitics.TrackScreen( "MenuMessages" );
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
	
	/// <summary>
	/// Show and hide are passed on to the signals control once it exists.
	/// </summary>
	public override void OnShow()
	{
		base.OnShow();
		
		if( UINode.IsNotNULL( m_Signals ) )
			m_Signals.OnShow();
	}
	
	public override void OnHide()
	{
		base.OnHide();
		
		if( UINode.IsNotNULL( m_Signals ) )
			m_Signals.OnHide();
	}
	
	public override string Title
	{
		get
		{
			return Language.Get( "MESSAGES_MENU_TITLE" );
		}
	}
	
	public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Signals; } }
	
	//-----------------------------------------------------------------------------
	private void Create( UISignals.PageType _Start, PlayerInfo _Player, bool _Preload )
	{
		base.OnCreateMenu();
		
		// Non-multiview uses the standard page rect; multiview uses the HD or SD full-screen rect.
		Rect viewRect =	!Account.instance.EnableMultiview								?
						MenuUtils.STANDART_PAGES_VIEW									:
						AppConfig.IS_HD													?
						MenuUtils.FULLSCREEN_PAGE_VIEW_HD								:
						MenuUtils.FULLSCREEN_PAGE_VIEW_SD								;
		
		m_Signals = UISignals.Create( m_BeforeAdNode, "signals", viewRect, _Start, _Player, () => { MenuMain.Instantiate(); }, ViewMode, _Preload );
	}
}
