/*
 * Account holds the signed-in player's profile and the client-side options around it. Most options
 * are kept in memory fields mirrored to PlayerPrefsController or MutualPlayerPrefs, so each setter
 * writes storage alongside the field. The constructor runs on first access of the lazy singleton:
 * it subscribes to EventSink notifications and picks the login type and auth token from shared
 * login data or stored prefs. DoLogin replaces the desk category group, sets Info, starts the
 * managers and calls UpdatePersonalArguments to reload per-player options. Many of those option
 * keys embed ID, so they only resolve to the right player once Info is set. DoLogout tears the
 * managers down and clears Info and the category group.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;

/// <summary>
/// Any kind of the profile.
/// </summary>
public class Account
{
	/// <summary>
	/// Backing field for the lazy singleton; it stays null until instance is first read.
	/// </summary>
	private static Account m_instance;
	
	/// <summary>
	/// Creates the account on first read. The constructor subscribes to EventSink and reads stored
	/// login data, so this first access is what wires those handlers and loads the auth state.
	/// </summary>
	public static Account instance
	{
		get
		{
			if ( m_instance == null )
			{
				m_instance = new Account();
			}
			return m_instance;
		}
	}

    #region PlayerInfo.
    /// <summary>
    /// Profile from the last login response; null before DoLogin and after DoLogout. ID, the event
    /// handlers and IncreaseLoginCounter check it before use.
    /// </summary>
    public PlayerInfo Info { get; set; }
    #endregion

	/// <summary>
	/// Maximum lottery prize.
	/// </summary>
	public double MaxLotteryWin
    {
		get;
		set;
	}
	
	#region PlayerID.
	/// <summary>
	/// Gets or sets the ID
	/// </summary>
	/// <value>
	/// The id.
	/// </value>
	public ulong ID
	{
		// Falls back to ulong.MaxValue when no profile is loaded, so every per-player prefs key
		// built while logged out carries that value in its name.
		get
        {
            if ( Info != null )
			    return Info.ID;
			
			return ulong.MaxValue;
		}
	}
	#endregion

	#region Buyins.
	/// <summary>
	/// Gets/sets buyins.
	/// </summary>
	public Buyin[] Buyins
    {
		get;
		set;
	}
    #endregion

	#region RouletteCategories.
	/// <summary>
	/// Gets RouletteCategories.
	/// </summary>
	public Hashtable RouletteCategories
	{
		get
		{
			// Delegates to m_DeskCategoriesGroup, which DoLogin replaces with one built from the
			// login response and DoLogout resets, so this reflects the last login's data.
			return m_DeskCategoriesGroup.RouletteCategories;
		}
	}
	#endregion

	#region BlackjackCategories.
	/// <summary>
	/// Gets BlackjackCategories.
	/// </summary>
	public Hashtable BlackjackCategories
	{
		get
		{
			return m_DeskCategoriesGroup.BlackjackCategories;
		}
		set 
		{
			m_DeskCategoriesGroup.BlackjackCategories = value;
		}
	}
	#endregion
	
	#region PokerDeskTypes.
	/// <summary>
	/// Gets PokerCategories.
	/// </summary>
	public DeskType[] PokerDeskTypes
	{
		get
		{
			return m_DeskCategoriesGroup.PokerDeskTypes;
		}
	}
	#endregion
	
	#region Games.
    /// <summary>
	/// Gets/sets games.
	/// </summary>
	public GameInfo[] Games { get; private set; }
	#endregion
	
	#region SitNGoTournamentDeskTypes.
	/// <summary>
	/// Gets/sets Sit'n'Go tournament desk types.
	/// </summary>
    public SitNGoTournamentDeskType[] SitNGoTournamentDeskTypes { get; private set; }
	#endregion
	
	#region ShootoutTournamentDeskTypes.
	/// <summary>
	/// Gets/sets Shootout tournament desk types.
	/// </summary>
    public ShootoutTournamentDeskType[] ShootoutTournamentDeskTypes { get; private set; }
    #endregion

    #region DailyBonusInfo.
    /// <summary>
    /// Gets or sets the daily bonus info.
    /// </summary>
    /// <value>
    /// The daily bonus info.
    /// </value>
    public DailyBonusInfo DailyBonusInfo { get; set; }
    #endregion

    /// <summary>
    /// PokerDeskCategoryID is used directly as an array index here, so the stored category must lie
    /// within the bounds of the current login's PokerDeskTypes.
    /// </summary>
    public DeskType CurrentPokerDeskCategory { get { return PokerDeskTypes[PokerDeskCategoryID]; } }

	#region Login.
    private static readonly string BLACKJACK_TUTORIAL_PASSED = "BlackjackTutorialPassed";
	private string m_Login;
	/// <summary>
	/// Gets/sets login.
	/// </summary>
	public string Login
	{
		get
		{
			return m_Login;
		}
		set
		{
			// Persisted through MutualPlayerPrefs before the field is set; the constructor reads
			// it back with an empty default.
			MutualPlayerPrefs.SetLogin( value );
            m_Login = value;
		}
	}
	#endregion
	
	#region Password.
	/// <summary>
	/// Gets/sets password.
	/// </summary>
	public string Password
	{
		get
        {
			// Not cached: each read goes to MutualPlayerPrefs, with an empty string as the default
			// argument.
			return MutualPlayerPrefs.GetPassword( string.Empty );
        }
	}
	#endregion
	
	#region LoginCounter.
    private static readonly string LOGIN_COUNTER_KEY = "LoginCounter";
	private int m_LoginCounter;
	/// <summary>
	/// Gets the total login counter.
	/// </summary>
	public int LoginCounter
	{
		get
		{
    		return m_LoginCounter;
		}
		
		private set
		{
			// Written to prefs on every set; UpdatePersonalArguments reloads the stored count at
			// login.
			PlayerPrefsController.SetInt( LOGIN_COUNTER_KEY, value );
			m_LoginCounter = value;
		}
	}
    #endregion

    #region LoginCounterAfter10Lvl.
    private static readonly string LEVEL10_LOGIN_COUNT = "LEVEL10_LOGIN_COUNT";
    private int m_LoginCounterAfter10Lvl;
    /// <summary>
    /// Gets the login counter after 10 lvl.
    /// </summary>
    public int LoginCounterAfter10Lvl
    {
        get
        {
            return m_LoginCounterAfter10Lvl;
        }

        private set
        {
            PlayerPrefsController.SetInt(LEVEL10_LOGIN_COUNT, value);
            m_LoginCounterAfter10Lvl = value;
        }
    }
    #endregion

    #region AuthToken.
    private string m_AuthToken;
	/// <summary>
	/// Gets/sets authentication token.
	/// </summary>
	public string AuthToken
    {
		get
		{
			return m_AuthToken;
		}
        private set
        {
            // A non-empty token also triggers DeleteFirstLaunchWithOldPrefs; an empty token is
            // only stored.
            MutualPlayerPrefs.SetAuthToken(value);
            m_AuthToken = value;
            if (!string.IsNullOrEmpty(value))
                MutualPlayerPrefs.DeleteFirstLaunchWithOldPrefs();
        }
	}
	#endregion

	#region LoginType.
	/// <summary>
	/// Guest until the constructor resolves the stored or shared login type.
	/// </summary>
	private AccountType m_Type = AccountType.Guest;
	/// <summary>
	/// Gets the login type.
	/// </summary>
	public AccountType LoginType
	{
		get
		{
			return m_Type;
		}
		private set
		{
			// Stored as the enum member's name; the constructor turns it back with Enum.Parse and
			// falls back to Guest on an unknown name.
			MutualPlayerPrefs.SetLoginType( value.ToString() );
			m_Type = value;
		}
	}
	#endregion

	#region Magic

	/// <summary>
	/// The key includes SystemInfo.deviceUniqueIdentifier, so the stored value is per device rather
	/// than per player.
	/// </summary>
	private string MagicNumberPrefsKey
	{
		get
		{
			return string.Format( "MAGIC_NUMBER_FOR_LOGIN_{0}", SystemInfo.deviceUniqueIdentifier );
		}
	}
	private string m_Magic;
	
	/// <summary>
	/// Gets/sets magic.
	/// </summary>
	/// <value>
	/// The magic.
	/// </value>
	public string Magic
	{
		get
        {
			// Resolution order is the shared value first, then the device-keyed prefs entry (with
			// the shared value as its default), then a newly generated value. TryGetSharedMagic
			// leaves its argument unchanged, so the prefs entry or GenerateMagic decides.
			// Assigning through the setter caches the result, so later reads skip this block.
			if ( string.IsNullOrEmpty(m_Magic) )
			{
				string magicFromMe = string.Empty;
				TryGetSharedMagic( ref magicFromMe );
				LL( "shared magic: " + ( string.IsNullOrEmpty( magicFromMe ) ? "none" : "found" ) );

				magicFromMe = PlayerPrefsController.GetString( MagicNumberPrefsKey, magicFromMe );
				LL( "prefs magic: " + ( string.IsNullOrEmpty( magicFromMe ) ? "none" : "found" ) );
				if ( string.IsNullOrEmpty( magicFromMe ) )
					magicFromMe = GenerateMagic();
                Magic = magicFromMe;
			}

			return m_Magic; 
		}
		
		private set
		{
			// Prefs are written only when the value differs, so storing a value just read back
			// from prefs does not rewrite it.
			if ( m_Magic != value )
				PlayerPrefsController.SetString( MagicNumberPrefsKey, value );
	
			m_Magic = value;
		}
	}

    /// <summary>
    /// Cache for LastUID; null means prefs has not been read yet in this process.
    /// </summary>
    private static ulong? m_LastUID;
    private static readonly string LAST_UID_KEY = "LAST_UID";

	/// <summary>
	/// Gets last logged UID.
	/// </summary>
	public static ulong LastUID
	{
        get
		{
            if(!m_LastUID.HasValue)
			{
				ulong parsedUID = 0;
			    
				// A missing or unparsable stored value maps to ulong.MaxValue, the same value ID
				// reports when no profile is loaded.
				if (!ulong.TryParse( PlayerPrefsController.GetString( LAST_UID_KEY, string.Empty ), out parsedUID))
                {
                    m_LastUID = ulong.MaxValue;                    
                }
				else
				{
                    m_LastUID = parsedUID;
                }			    
            }
			return m_LastUID.Value;
		}		
        set
        {
            // Stores the decimal string form, which the getter parses back with ulong.TryParse.
            if (m_LastUID != value || !m_LastUID.HasValue)
		        PlayerPrefsController.SetString( LAST_UID_KEY, value.ToString() );
		    
            m_LastUID = value;
        }		
    }
	#endregion

	#region WebPlatform
	
	public static WebPlatform WebPlatform
	{
		get;
		set;
	}
	
	#endregion
	
	#region WebToken
	
	public static string WebToken
	{
		get;
		set;
	}
	
	#endregion

	#region EnableSpeechKit.
	private bool m_EnableSpeechKit = true;
	public bool EnableSpeechKit
	{
		get 
        {
            // Reports false whenever the speech manager is absent or unavailable, whatever the
            // stored preference; the setter still records the preference.
            if ( SpeechManager.instance == null || !SpeechManager.instance.IsAvailable() )
                return false;
            return m_EnableSpeechKit;
		}
		set
		{
			// Prefs are written only on a change.
			if ( m_EnableSpeechKit != value )
            {
				MutualPlayerPrefs.SetVREnabled( value ? 1 : 0 );
            }
			m_EnableSpeechKit = value;
		}
	}
	#endregion

    #region EnableMultiview.
    private bool m_EnableMultiview;
    public bool EnableMultiview
    {
        get
        {
            // Builds without multiview support always report false here, and the setter stores
            // nothing in them.
            if(AppConfig.SUPPORT_MULTIVIEW)
                return m_EnableMultiview;
            return false;
        }
        set
        {
            if (AppConfig.SUPPORT_MULTIVIEW)
            {
                m_EnableMultiview = value;
                MutualPlayerPrefs.SetEnableMultiview(value ? 1 : 0);
            }
            // Runs whenever the in-memory flag is false after the assignment, including in builds
            // without multiview support.
            if (!m_EnableMultiview && ExtensionUINode.IsNotNULL(MultiviewManager.instance))            
                MultiviewManager.instance.ResetLockButton();            
        }
    }
    #endregion
    #region EnableVip.
    /// <summary>
    /// Gets a value indicating whether this instance is vip.
    /// </summary>
    public bool EnableVip
    {
        get
        {
            // The && short-circuits, so Info is only read when the build supports VIP.
            return AppConfig.SUPPORT_VIP && Info.Vip;
        }
    }
    #endregion
    #region EnableVipSkin.
    private static readonly string ENABLE_VIP_SKIN_KEY = "ENABLE_VIP_SKIN_KEY";
    private bool m_EnableVIPSkin;
    /// <summary>
    /// Gets or sets a value indicating whether [enable VIP skin].
    /// </summary>
    public bool EnableVipSkin
    {
        get
        {
            // Uses the same build gate as EnableVip. The constructor loads the preference from a
            // key that is not per player, defaulting to off.
            return AppConfig.SUPPORT_VIP && m_EnableVIPSkin;
        }
        set
        {
            if (AppConfig.SUPPORT_VIP)
            {
                m_EnableVIPSkin = value;
                PlayerPrefsController.SetInt(ENABLE_VIP_SKIN_KEY, m_EnableVIPSkin ? 1 : 0);
            }
        }
    }
    #endregion

	
	#region EnableFriendsOnlineStatuses.
	private bool m_EnableFriendsOnlineStatuses = true;
	public bool EnableFriendsOnlineStatuses
	{
		get 
		{
			return m_EnableFriendsOnlineStatuses;
		}
		set
		{
			MutualPlayerPrefs.SetEnableFriendsOnlineStatuses( value ? 1 : 0 );
			m_EnableFriendsOnlineStatuses = value;
		}
	}	
	#endregion
	
	#region BlackjackTutorialPassed.
	private bool m_BlackjackTutorialPassed;

    public bool BlackjackTutorialPassed
	{
		get 
		{
			return m_BlackjackTutorialPassed;
		}
		set
		{
			PlayerPrefsController.SetInt( BLACKJACK_TUTORIAL_PASSED, value ? 1 : 0 );
			m_BlackjackTutorialPassed = value;
		}
	}	
	#endregion

    #region EnableBlockChat.
    private static readonly string ENABLE_BLOCK_CHAT_KEY = "EnableBlockChat";
    private bool m_EnableBlockChat;

    public bool EnableBlockChat
    {
        get
        {
            return m_EnableBlockChat;
        }
        set
        {
            PlayerPrefsController.SetInt(ENABLE_BLOCK_CHAT_KEY, value ? 1 : 0);
            m_EnableBlockChat = value;
        }
    }
    #endregion

	private bool m_EnableVibration = true;
    
    /// <summary>
    /// Gets or sets a value indicating whether [enable vibration].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [enable vibration]; otherwise, <c>false</c>.
    /// </value>
    public bool EnableVibration
    {
        get
        {
            // Devices without vibration support always report false, though the setter still
            // stores the preference.
            return SystemInfo.supportsVibration && m_EnableVibration;
        }
        set
        {
            MutualPlayerPrefs.SetEnableVibration( value ? 1 : 0 );
            m_EnableVibration = value;
        }
    }

    #region EnableGifts.
    /// <summary>
    /// m_EnableGifts
    /// </summary>
    private bool m_EnableGifts = true;

    /// <summary>
    /// Gets or sets a value indicating whether [enable gifts].
    /// </summary>
    public bool EnableGifts
    {
        get
        {
            return m_EnableGifts;
        }
        set
        {
            MutualPlayerPrefs.SetEnableGifts( value ? 1 : 0 );
            m_EnableGifts = value;
        }
    }
	#endregion

	#region EnableCardHints.
	private bool m_EnableCardHints = true;

	public bool EnableCardHints
	{
		get 
		{
			return m_EnableCardHints;
		}
		set
		{
			MutualPlayerPrefs.SetEnableCardHints(value ? 1 : 0);
			m_EnableCardHints = value;
		}
	}

	#endregion
	
	#region ToggleMultiPlay.
    private static readonly string MULTIPLAY_TOGGLE_KEY = "MultiPlayToggle";
	private UILobbyController.GameMode m_MultiPlayToggle;
	
	public UILobbyController.GameMode ToggleMultiPlay
	{
		get
		{
			return m_MultiPlayToggle;
		}
		set
		{
			PlayerPrefsController.SetString( MULTIPLAY_TOGGLE_KEY, value.ToString() );
			m_MultiPlayToggle = value;					
		}	
	}
	#endregion

	#region ShowFullTables
	
	private static readonly string ROULETTE_TABLE_FULL = "FullTableToggle";

	private bool m_ShowFullTables;

	public bool ShowFullTables
	{
		get
		{
			return m_ShowFullTables;
		}
		set
		{
			// The storage key depends on the build. Poker uses the shared MutualPlayerPrefs entry
			// and roulette its own key. Other builds keep the value only in memory, while
			// UpdatePersonalArguments reads "DefaultKey" for them.
			if ( AppConfig.IS_POKER )
			{
				MutualPlayerPrefs.SetPokerTableFull( value ? 1 : 0 );
			}
			else if ( AppConfig.IS_ROULETTE )
			{
				PlayerPrefsController.SetInt( ROULETTE_TABLE_FULL, value ? 1 : 0 );
			}
			
			m_ShowFullTables = value;
		}
	}	

    public string GetDeskBetsStringByCategoryID( GameID _GameID, int _CategoryID )
    {
        // Both helpers delegate to the category group built at login; before the first login it is
        // the empty group made at construction.
        return m_DeskCategoriesGroup.GetBetsStringByCategoryID( _GameID, _CategoryID );
    }

    public int GetMaxAvailableDeskCategoryID( GameID _GameID, double _Amount )
	{	
        // Returns the category the group reports as highest affordable for the amount.
        // UpdatePersonalArguments feeds it Info.Amount to raise the max played category.
        return m_DeskCategoriesGroup.GetMaxAvailableForAmount( _GameID, _Amount );
	}
	
	#endregion	

	#region ShowEmptyTables
	
	private static readonly string ROULETTE_TABLE_EMPTY = "EmptyTableToggle";
	private static readonly string POKER_TABLE_EMPTY = "POKER_TABLE_EMPTY";
	private bool m_ShowEmptyTables = true;
	
	public bool ShowEmptyTables
	{
		get
		{
            // VIP builds always show empty tables and ignore writes.
            if (AppConfig.SUPPORT_VIP)
                return true;

			return m_ShowEmptyTables;
		}
		set
		{
            if (!AppConfig.SUPPORT_VIP)
            {
                if (AppConfig.IS_POKER)
                {
                    PlayerPrefsController.SetInt(POKER_TABLE_EMPTY, value ? 1 : 0);
                }
                else if (AppConfig.IS_ROULETTE)
                {
                    PlayerPrefsController.SetInt(ROULETTE_TABLE_EMPTY, value ? 1 : 0);
                }

                m_ShowEmptyTables = value;
            }
		}
	}

    #endregion

    #region AutoLogin
    private static readonly string AUTOLOGIN_KEY = "Autologin";

    public static bool AutoLogin
    {
        get
        {
            return PlayerPrefsController.GetInt(AUTOLOGIN_KEY, 1) == 1;            
        }
        set
        {
            PlayerPrefsController.SetInt(AUTOLOGIN_KEY, value ? 1 : 0);
        }
    }
    
    #endregion

    #region Roulette.
    private static readonly string ROULETTE_TYPE_CHOOSE_KEY = "RouletteTypeChoose";
    /// <summary>
    /// European until UpdatePersonalArguments loads the stored name.
    /// </summary>
    private RouletteType m_RouletteTypeChoose = RouletteType.European;
	
	/// <summary>
	/// Gets/sets roulette type which use client for controlling.
	/// </summary>
	public RouletteType RouletteTypeChoose
	{
		get
		{
			return m_RouletteTypeChoose;
		}
		set
		{
			PlayerPrefsController.SetString( ROULETTE_TYPE_CHOOSE_KEY, value.ToString() );
			m_RouletteTypeChoose = value;
		}
	}

    #endregion

    #region PokerDeskCategory.
    
    private int m_PokerDeskCategory;
    
    /// <summary>
    /// Both stay at INVALID_ID until UpdatePersonalArguments loads them from per-player prefs.
    /// </summary>
    private int m_RouletteCategoryID = Category.INVALID_ID;

    private int m_BlackjackCategoryID = Category.INVALID_ID;

    public int GetDeskCategoryID( GameID _GameID )
    {
        switch (_GameID)
        {
            case GameID.POKER:
                {
                    return PokerDeskCategoryID;
                }
            case GameID.ROULETTE:
                {
                    return RouletteCategoryID;
                }
            case GameID.BLACKJACK:
                {
                    return BlackjackCategoryID;
                }
        }

        // Any game other than the three listed, including GameID.INVALID, yields 0;
        // SetDeskCategoryID ignores such games.
        return 0;
    }

    public void SetDeskCategoryID(GameID _GameID, int _CategoryID)
    {
        switch (_GameID)
        {
            case GameID.POKER:
                {
                    PokerDeskCategoryID = _CategoryID;
                    break;
                }
            case GameID.ROULETTE:
                {
                    RouletteCategoryID = _CategoryID;
                    break;
                }
            case GameID.BLACKJACK:
                {
                    BlackjackCategoryID = _CategoryID;
                    break;
                }
        }
    }

    private int BlackjackCategoryID
    {
        get
        {
            return m_BlackjackCategoryID;
        }
        set
        {
            // The key embeds ID, so this must be set after Info is loaded for the value to land
            // under the right player.
            PlayerPrefsController.SetInt( BLACKJACK_CATEGORY_ID_KEY, value );
            m_BlackjackCategoryID = value;
        }
    }

    private int RouletteCategoryID
    {
        get
        {
            return m_RouletteCategoryID;
        }
        set
        {
            PlayerPrefsController.SetInt( ROULETTE_CATEGORY_ID_KEY, value );
            m_RouletteCategoryID = value;
        }
    }

    private int PokerDeskCategoryID 
	{
		get
		{
			return m_PokerDeskCategory;
		}
		
		set
		{
			// Unlike roulette and blackjack, the poker category goes through MutualPlayerPrefs,
			// and its key is not built from ID.
			MutualPlayerPrefs.SetPokerDeskCategory( value );
			m_PokerDeskCategory = value;
		}
	}

    #endregion
    
    #region PokerTableSeats.
    private PokerTableSeats m_PokerTableSeats;
	
	public PokerTableSeats PokerTableSeats
	{
		get
		{
			return m_PokerTableSeats;
		}
		set
		{
			MutualPlayerPrefs.SetPokerTableSeats( (int)value );
			m_PokerTableSeats = value;
		}
	}
	#endregion
	
	#region PokerTableSpeed.
	private PokerTableSpeed m_PokerTableSpeed;
	
	public PokerTableSpeed PokerTableSpeed
	{
		get
		{
			return m_PokerTableSpeed;
		}
		set
		{
			MutualPlayerPrefs.SetPokerTableSpeed( (int)value );
			m_PokerTableSpeed = value;
		}
	}
	#endregion
	
	#region PokerTableVIP.
	private PokerTableVIP m_PokerTableVIP;
	
	public PokerTableVIP PokerTableVIP
	{
		get
		{
			return m_PokerTableVIP;
		}
		private set
		{
			MutualPlayerPrefs.SetPokerTableVIP( (int)value );
			m_PokerTableVIP = value;
		}
	}
	
	public bool TrySetPokerTableVIP( PokerTableVIP _Value )
	{
		// Hiding VIP tables is always accepted, but any other choice needs EnableVip. A non-VIP
		// player asking for a VIP filter gets false, and the stored value is unchanged.
		if ( _Value == PokerTableVIP.DoNotShowVIP || EnableVip )
		{
			PokerTableVIP = _Value;
			return true;
		}
		
		return false;
	}	
	#endregion

	#region PokerTableDifficulty.
	private PokerTableDifficulty m_PokerTableDifficulty;
	
	/// <summary>
	/// Gets/sets poker table difficulty level.
	/// </summary>
	public PokerTableDifficulty PokerTableDifficulty
	{
		get
		{
			return m_PokerTableDifficulty;
		}
		set
		{
			MutualPlayerPrefs.SetPokerTableDifficulty( ( int )value );
			m_PokerTableDifficulty = value;
		}
	}
	#endregion
    #region ABTest
    /// <summary>
    /// m_ABTest
    /// </summary>
    private ABTest m_ABTest = ABTest.Default;

    /// <summary>
    /// Gets or sets the A B test.
    /// </summary>
    /// <value>
    /// The A B test.
    /// </value>
    public ABTest ABTest
    {
        // Not persisted; DoLogin copies the server's value and DoLogout resets it to Default.
        get { return this.m_ABTest; }
        set { this.m_ABTest = value; }
    }
    #endregion ABTest

	#region GetMaxPlayedDeskCategoryID and SetMaxPlayedDeskCategoryID.

    public int GetMaxPlayedDeskCategoryID( GameID _GameID )
    {
        switch (_GameID)
        {
            case GameID.POKER:
                {
                    return MaxPlayedPokerDeskCategoryID;
                }
            case GameID.ROULETTE:
                {
                    return MaxPlayedRouletteCategoryID;
                }
            case GameID.BLACKJACK:
                {
                    return MaxPlayedBlackjackCategoryID;
                }
        }
        return 0;
    }

	public void SetMaxPlayedDeskCategoryID(GameID _GameID, Buyin _BuyIn)
	{
		// GameID.INVALID returns early. Other games go through the category group, which turns the
		// buy-in into a category id.
		if(_GameID == GameID.INVALID)
			return;
		
		int MaxBuyInCategoryID = m_DeskCategoriesGroup.GetCategoryIDByBuyIn( _GameID, _BuyIn );
		
		Print.Log(string.Format("[Account] -> SetMaxPlayedDeskCategorID _GameID = {0}, CategoryID = {1}", _GameID, MaxBuyInCategoryID));
		
		// Routes through the singleton rather than this object, so the value lands on
		// Account.instance.
		instance.SetMaxPlayedDeskCategoryID( _GameID, MaxBuyInCategoryID );
	}
	
	public void SetMaxPlayedDeskCategoryID( GameID _GameID, int _CategoryID )
	{
		// Games outside the three listed are ignored.
		switch ( _GameID )
		{
		case GameID.POKER:
			MaxPlayedPokerDeskCategoryID = _CategoryID;
			break;
		case GameID.ROULETTE:
			MaxPlayedRouletteCategoryID = _CategoryID;
			break;
		case GameID.BLACKJACK:
			MaxPlayedBlackjackCategoryID = _CategoryID;
			break;            
		}
	}

    #endregion

    #region MaxPlayedDeskCategoryID.
    private string MAX_PLAYED_ROULETTE_CATEGORY_KEY
    {
        get
        {
            // The key contains ID, so each player keeps a separate record; while logged out, ID is
            // ulong.MaxValue.
            return string.Format( "MAX_PLAYED_ROULETTE_CATEGORY_{0}_ID_KEY", ID );
        }
    }
    private int m_MaxPlayedRouletteDeskCategoryID = Category.INVALID_ID;

    private string MAX_PLAYED_POKER_CATEGORY_KEY
    {
        get
        {
            return string.Format( "MAX_PLAYED_POKER_CATEGORY_{0}_ID_KEY", ID );
        }
    }
    private int m_MaxPlayedPokerDeskCategoryID = DeskType.INVALID_ID;

    private string MAX_PLAYED_BJ_CATEGORY_KEY
    {
        get
        {
            return string.Format( "MAX_PLAYED_BLACKJACK_CATEGORY_{0}_ID_KEY", ID );
        }
    }
    private int m_MaxPlayedBlackjackCategoryID = Category.INVALID_ID;

    private int MaxPlayedBlackjackCategoryID
    {
        get
        {
            return m_MaxPlayedBlackjackCategoryID;
        }
        set
        {
            // Only raises the record. With 3 stored, setting 2 does nothing and setting 5 writes
            // 5; a value equal to the current one is also skipped.
            if (value > m_MaxPlayedBlackjackCategoryID)
            {
                PlayerPrefsController.SetInt(MAX_PLAYED_BJ_CATEGORY_KEY, value);
                m_MaxPlayedBlackjackCategoryID = value;
            }
        }
    }

    private int MaxPlayedRouletteCategoryID
    {
        get
        {
            return m_MaxPlayedRouletteDeskCategoryID;
        }
        set
        {
            if (value > m_MaxPlayedRouletteDeskCategoryID)
            {
                PlayerPrefsController.SetInt(MAX_PLAYED_ROULETTE_CATEGORY_KEY, value);
                m_MaxPlayedRouletteDeskCategoryID = value;
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is logged.
    /// </summary>
    public bool IsLogged
    {
        get
        {
            // Requires both the status and a live GameClient connection; DoLogout does not reset
            // Status.
            return instance.Status == AccountStatus.Logged && GameClient.instance.IsConnected;
        }
    }

    private int MaxPlayedPokerDeskCategoryID
    {
        get
        {
            return m_MaxPlayedPokerDeskCategoryID;
        }
        set
        {
            // Uses the same raise-only rule as the blackjack record, starting from
            // DeskType.INVALID_ID.
            if (value > m_MaxPlayedPokerDeskCategoryID)
            {
                PlayerPrefsController.SetInt(MAX_PLAYED_POKER_CATEGORY_KEY, value);
                m_MaxPlayedPokerDeskCategoryID = value;
            }
        }
    }
    #endregion

    #region MarathonDailyBonus.
    /// <summary>
    /// m_MarathnDailyBonus.
    /// </summary>
    private MarathonDailyBonus m_MarathnDailyBonus = new MarathonDailyBonus();

    /// <summary>
    /// Gets the marathon daily bonus.
    /// </summary>
    public MarathonDailyBonus MarathonDailyBonus
    {
        get
        {
            return this.m_MarathnDailyBonus;
        }
    }
    #endregion MarathonDailyBonus.

    #region RateMe.
    private static readonly string RATEME_MAXAMOUNT_KEY = "RATEME_MAXAMOUNT";
    private static readonly string RATEME_AVAIBLE_KEY = "RATEME_AVAIBLE";
    private static readonly string RATEME_LAST_ASK_DATE = "RATEME_LAST_ASK_DATE";
    private static readonly string RATEME_SHOW_NUM_KEY = "RATEME_SHOW_NUM_KEY";

    private static readonly string POKER_RATEME_MAX_USER_MONEY_KEY = "POKER_RATEME_MAX_USER_MONEY";
    private static readonly string POKER_RATEME_COUNT_KEY = "POKER_RATEME_COUNT";
	
    public double PokerMaxUserMoney
    {
        get
        {
            double f;
            // Parsed with the invariant culture and NumberStyles.Any; an unparsable stored string
            // yields 0.
            if (double.TryParse(PlayerPrefsController.GetString( POKER_RATEME_MAX_USER_MONEY_KEY, ( 0.0d ).ToString() ), NumberStyles.Any, CultureInfo.InvariantCulture, out f) )
            {
                return f;
            }

            return 0.0d;
        }

        set 
        {
			PlayerPrefsController.SetString( POKER_RATEME_MAX_USER_MONEY_KEY, value.ToString( CultureInfo.InvariantCulture ) );
        }
    }

    public bool PokerRateMeEnabled
    {
        get 
        {
			// Stored inverted: 0 or a missing key means enabled, and disabling writes 1.
			return PlayerPrefsController.GetInt( POKER_RATEME_COUNT_KEY, 0 ) == 0;
        }
        set 
        {
			PlayerPrefsController.SetInt( POKER_RATEME_COUNT_KEY, value ? 0 : 1 );
        }
    }
    
	public bool RouletteRateMeEnabled
    {
        get
        {
            // A missing key defaults to 1, so the prompt is enabled until turned off.
            return PlayerPrefsController.GetInt( RATEME_AVAIBLE_KEY, 1 ) != 0;
        }

        set 
        {
			PlayerPrefsController.SetInt( RATEME_AVAIBLE_KEY, value ? 1 : 0 );
        }
    }

    public double RouletteMaxAmount
    {
        get
        {
			double rlt;
            return double.TryParse( PlayerPrefsController.GetString( RATEME_MAXAMOUNT_KEY, ( 0.0d ).ToString() ), NumberStyles.Any, CultureInfo.InvariantCulture, out rlt ) ? rlt : 0;
        }

        set
        {
			PlayerPrefsController.SetString( RATEME_MAXAMOUNT_KEY, value.ToString( CultureInfo.InvariantCulture ) );
        }
    }

    public void TryChangeRouletteMaxAmount( double _NewValue )
    {
        // Keeps only the highest amount seen. If 500 is stored, 300 is ignored and 800 is written.
        // DoLogin passes Info.Amount here.
        if ( _NewValue <= RouletteMaxAmount )
            return;

        RouletteMaxAmount = _NewValue;
    }

	public bool BlackjackRateMeEnabled
    {
        get
        {
            // Defaults to enabled and uses the same 1/0 encoding as the roulette flag, unlike the
            // inverted poker flag.
            return PlayerPrefsController.GetInt( BLACKJACK_RATEME_ENABLED_KEY, 1 ) != 0;
        }

        set 
        {
			PlayerPrefsController.SetInt( BLACKJACK_RATEME_ENABLED_KEY, value ? 1 : 0 );
        }
    }

    public double BlackjackMaxUserMoney
    {
        get
        {
			double f;
			// Same invariant-culture parse as PokerMaxUserMoney; failure yields 0.
			if(double.TryParse(PlayerPrefsController.GetString( BLACKJACK_RATEME_MAX_USER_MONEY_KEY, ( 0.0d ).ToString() ), NumberStyles.Any, CultureInfo.InvariantCulture, out f))
			{
				return f;
			}

			return 0.0d;
        }

        set 
        {
			PlayerPrefsController.SetString( BLACKJACK_RATEME_MAX_USER_MONEY_KEY, value.ToString( CultureInfo.InvariantCulture ) );
        }
    }

    public DateTime RouletteLastRateMeShowTime
    {
        get
        {
			// A missing entry falls back to 1970-01-01 from InitTime, so a prompt that was never
			// shown reads as shown long ago.
			return DateTime.Parse( PlayerPrefsController.GetString( RATEME_LAST_ASK_DATE, this.InitTime().ToString() ) );
        }

        set
        {
			PlayerPrefsController.SetString(RATEME_LAST_ASK_DATE, value.ToString() );
        }
    }
    public int RouletteRateMeShowCount
    {
        get
        {
            // Defaults to 0 when nothing is stored.
            return PlayerPrefsController.GetInt( RATEME_SHOW_NUM_KEY, 0 );
        }

        set
        {
			PlayerPrefsController.SetInt(RATEME_SHOW_NUM_KEY, value );
        }
    }
    #endregion

    #region StartUpDate.
    private static readonly string BLACKJACK_RATEME_ENABLED_KEY = "BLACKJACK_RATEME_ENABLED";
    private static readonly string BLACKJACK_RATEME_MAX_USER_MONEY_KEY = "BLACKJACK_RATEME_MAX_USER_MONEY";

    public DateTime StartUpDate
    {
		get
		{
			try
			{
	    		// A missing key yields the current time, and any parse failure is caught and also
	    		// returns the current time. The key embeds ID.
	    		return DateTime.Parse(PlayerPrefsController.GetString( STARUP_DATE_KEY, DateTime.Now.ToString() ), CultureInfo.InvariantCulture);
			}
			catch
			{
				return DateTime.Now;
			}
			
		}
		set 
		{
            PlayerPrefsController.SetString(STARUP_DATE_KEY, value.ToString(CultureInfo.InvariantCulture) );
		}
    }

    private double GetSeconds( DateTime _DateTime )
    {
        // Seconds elapsed since 1970-01-01; for example, 1970-01-02 gives 86400.
        return ( _DateTime - InitTime() ).TotalSeconds;
    }

    private DateTime InitTime()
    {
        return new DateTime( 1970, 1, 1 );
    }
    #endregion

    #region Keys.
    /// <summary>
    /// m_EnabledNotificationInfo.
    /// </summary>
    private EnableNotificaitonInfo m_EnableNotificationInfo = new EnableNotificaitonInfo();

    /// <summary>
    /// Gets the enable notificaiton info.
    /// </summary>
    public EnableNotificaitonInfo EnableNotificaitonInfo
    {
        get
        {
            return this.m_EnableNotificationInfo;
        }
    }

    private string STARUP_DATE_KEY
    {
        get
        {
            // Utility.CombineKey joins the base name with ID, so these keys are per player and
            // depend on Info being loaded.
            return Utility.CombineKey("STARUP_DATE_KEY", ID.ToString());
        }
    }
			
    private string FIRST_LOGIN_KEY
    {
        get
        {
	    return Utility.CombineKey("FirstLoginKey", ID.ToString());
        }
    }

    private string HAS_PURCHASES_KEY
    {
        get
        {
            return Utility.CombineKey("HAS_PURCHASES_KEY", ID.ToString());
        }
    }
    
    private string POKER_NOVICE_KEY
    {
        get
        {
			return Utility.CombineKey("POKER_NOVICE_KEY", ID.ToString());
        }
    }
    
    private string ROULETTE_CATEGORY_ID_KEY
    {
        get
        {
            return Utility.CombineKey("RouletteCategoryID", ID.ToString() );
        }
    }

    private string BLACKJACK_CATEGORY_ID_KEY
    {
        get
        {
            return Utility.CombineKey("BlackjackCategoryID", ID.ToString() );
        }
    }
    #endregion

    #region PokerNovice.
    /// <summary>
    /// Gets/sets poker novice state.
    /// 
    /// true == ON (poker novice).
    /// false == OFF (poker professional).
    /// null == new player.
    /// </summary>
    public bool? PokerNovice
    {
        get
        {
			// Stored inverted: 0 means novice (true), 1 means professional (false), and a missing
			// key means null for a player who has not chosen.
			return PlayerPrefsController.HasKey(POKER_NOVICE_KEY) ? PlayerPrefsController.GetInt( POKER_NOVICE_KEY, 0 ) == 0 : (bool?)null;
        }
        set
        {
			// Assigning null is ignored, so once stored, the choice cannot be cleared through this
			// setter.
			if ( value.HasValue )
				PlayerPrefsController.SetInt( POKER_NOVICE_KEY, value.Value ? 0 : 1 );
        }
    }
    #endregion

    #region HasPurchases

    /// <summary>
    /// Gets/sets whether user HAS any purchases.
    /// 
    /// true == HAS purchases.
    /// false == DOESNT have purchases.
    /// </summary>
    public bool HasPurchases
    {
        get
        {
            // 0 == true.
			return (PlayerPrefsController.HasKey(HAS_PURCHASES_KEY) ? PlayerPrefsController.GetInt( HAS_PURCHASES_KEY, 0 ) == 0 : false);
        }
        set
        {
			// Writes 0 for true and 1 for false, matching the getter, which treats a missing key
			// as false.
			PlayerPrefsController.SetInt( HAS_PURCHASES_KEY, value ? 0 : 1 );
        }
    }

    #endregion

    #region LotteryPrize.
    /// <summary>
    /// Gets/sets maximum jackpot.
    /// </summary>
    public double LotteryPrize
    {
        get;
        set;
    }
    #endregion

    public double FBBonus
    {
        get;
        set;
    }

    public bool HasFbRegBonus
    {
        get;
        set;
    }

	private UINodeObserver m_DialogHolder;

	public UINodeObserver DialogHolder
	{
		get
		{
			// Unity's overloaded == treats a destroyed object as null, so after DoLogout destroys
			// the holder the next read builds a new one.
			if( m_DialogHolder == null )
			{
				GameObject dialogHolderGO = new GameObject( "DialogHolder" );
				// Keeps the holder alive across scene loads; only DoLogout removes it.
				GameObject.DontDestroyOnLoad( dialogHolderGO );
				m_DialogHolder = dialogHolderGO.AddComponent<UINodeObserver>();
			}
			
			return  m_DialogHolder;
		}
	}

	#region Status.
	private AccountStatus m_Status;
	
	/// <summary>
	/// Gets the status of account.
	/// </summary>
	public AccountStatus Status
	{
		get
		{
			return m_Status;
		}
		set
		{
			m_Status = value;
		}
	}
	#endregion
	
	#region ctor
	
	public Account()
	{
        // Handlers are attached once per Account object; this class never detaches them.
        EventSink.ProfileUpdate += new ProfileUpdateEventHandler(EventSink_ProfileUpdate);
		EventSink.BalanceUpdate += new BalanceUpdateEventHandler(EventSink_BalanceUpdate);
		EventSink.LevelEarned += new LevelEarnedEventHandler(EventSink_LevelEarned);
        EventSink.AchievementGot += new AchievementGotEventHandler(EventSink_AchievementGot);
        EventSink.QuestUpdated += new QuestUpdatedEventHandler( EventSink_QuestUpdated );

        bool useSharedData = true;

        //load shared prefs from SSO
        AccountType tmpLoginType = m_Type;
        string tmpAuthToken = string.Empty;
        
        // Each &= keeps the flag true only while every check passes: a recognised shared login
        // type, that type allowed by RemoteConfig, a readable shared token and a non-empty token.
        useSharedData &= TryGetSharedLoginType(ref tmpLoginType);
        LL("useSharedData1: " + useSharedData);
        useSharedData &= RemoteConfig.AvaibleLoginTypes.Contains( tmpLoginType );
        LL("useSharedData2: " + useSharedData);
        useSharedData &= TryGetSharedAuthToken(ref tmpAuthToken);
        LL("useSharedData3: " + useSharedData);
        useSharedData &= !String.IsNullOrEmpty(tmpAuthToken);
        LL("useSharedData4: " + useSharedData);

        LL("useSharedData final: " + useSharedData);
        // customize account synamicaly
        AccountType finalAccType = m_Type;
        try
        {
            // The shared type, or the current default, is passed as the fallback for the stored
            // login type. Enum.Parse then turns the name back into AccountType.
            string accTypeStr = MutualPlayerPrefs.GetLoginType((useSharedData ? tmpLoginType : m_Type).ToString());
            finalAccType = (AccountType)Enum.Parse(typeof(AccountType), accTypeStr);
        }
        catch(ArgumentException ex)
        {
            // An unknown type name drops to Guest and stops the shared token from being offered.
            Print.Log(ex);
            finalAccType = AccountType.Guest;
            useSharedData = false;
        }

        // A parsed type is still rejected if RemoteConfig does not allow it, with the same Guest
        // fallback.
        if (!RemoteConfig.AvaibleLoginTypes.Contains(finalAccType))
        {
            Print.LogError("Incompatible login type: " + finalAccType);
            finalAccType = AccountType.Guest;
            useSharedData = false;
        }

        LL("m_Type final: " + finalAccType);
        LL("useSharedData for token: " + useSharedData);

        // The shared token is offered as the fallback only when the shared login type was also
        // used; otherwise the default is empty.
        m_AuthToken = MutualPlayerPrefs.GetAuthToken(useSharedData ? tmpAuthToken : String.Empty);
        // Goes through the setters, so the chosen token and type are written back to prefs.
        SetAuthData(m_AuthToken, finalAccType );
        LL("m_AuthToken: " + (String.IsNullOrEmpty(m_AuthToken) ? "empty" : "set"));
        m_Login = MutualPlayerPrefs.GetLogin(String.Empty);
        // Loaded here rather than in UpdatePersonalArguments because its key is not per player.
        m_EnableVIPSkin = PlayerPrefsController.GetInt( ENABLE_VIP_SKIN_KEY, 0 ) == 1;
	}

    /// <summary>
    /// Repeats the constructor's shared-data checks. The shared token and type are applied, and
    /// AutoLogin is turned on, only when every check passes; otherwise nothing changes.
    /// </summary>
    public void TryToUseSharedLoginData()
    {
        bool useSharedData = true;

        //load shared prefs from SSO
        AccountType tmpLoginType = m_Type;
        string tmpAuthToken = string.Empty;

        useSharedData &= TryGetSharedLoginType( ref tmpLoginType );
        LL( "useSharedData1: " + useSharedData );
        useSharedData &= RemoteConfig.AvaibleLoginTypes.Contains( tmpLoginType );
        LL( "useSharedData2: " + useSharedData );
        useSharedData &= TryGetSharedAuthToken( ref tmpAuthToken );
        LL( "useSharedData3: " + useSharedData );
        useSharedData &= !String.IsNullOrEmpty( tmpAuthToken );
        LL( "useSharedData4: " + useSharedData );

        if( useSharedData )
        {
            Account.AutoLogin = true;
            SetAuthData( tmpAuthToken, tmpLoginType );
        }
    }

    public void SetAuthData(string _Token, AccountType _Type)
    {
        // The token is stored before the type; both setters persist their value.
        AuthToken = _Token;
        LoginType = _Type;
    }
        
	private void EventSink_BalanceUpdate( BalanceUpdateEventsArgs _Args )
    {		
        if ( Info != null )
        {
			// The event's FreeAmount is copied into RealAmount, and offers then receive the
			// updated profile.
			Info.Amount = _Args.Amount;
			Info.RealAmount = _Args.FreeAmount;

            OffersManager.SetUserAmount( Info );
        }
    }

    private void EventSink_ProfileUpdate(ProfileUpdateEventsArgs _Args)
    {
        // Only the currently loaded player's ID is updated; profiles for other IDs are ignored.
        if ( Info != null && _Args.Profile.ID == Info.ID )
        {
            Print.Log( "EventSink_ProfileUpdate" );
            // IsLocate and Vip are captured before CopyFrom overwrites them, so they can be
            // compared afterwards.
            bool locate = Info.IsLocate;
			bool vipFlag = Info.Vip;
            
			Info.CopyFrom( _Args.Profile );

            OffersManager.SetUserAmount( Info );

            // If the player had been located but the new profile carries no location, the flag is
            // restored to true.
            if (locate && String.IsNullOrEmpty(Info.Location))
            {
                Info.IsLocate = true;                
            }

            // A VIP change in a VIP build switches the skin to match and restarts the app.
            if (vipFlag != Info.Vip && AppConfig.SUPPORT_VIP)
            {
                EnableVipSkin = Info.Vip;
                GameManager.instance.RestartApp();
            }
        }
    }

    private void EventSink_LevelEarned(LevelEarnedEventArgs _Args)
	{
        if ( Info == null )
            return;

        Info.Level = _Args.Level;

		// For example, level 5 yields "level_achieved_5". It is sent to each tracking bridge that
		// is not disabled and whose level limit the level does not exceed.
		string levelID = "level_achieved_"+_Args.Level;
		if(!RemoteConfig.MATDisabled
            && _Args.Level <= RemoteConfig.MATLevelTracking)
		{
            MobileAppTracker.action(Info.ID, levelID);
		}

        if (!RemoteConfig.AppsFlyerDisabled && _Args.Level <= RemoteConfig.AppsFlyerLevelTracking)
        {
            AppsFlyerBridge.TrackEvent(Info.ID, levelID);
        }
	}

    private void EventSink_AchievementGot(AchievementGotEventArgs _Args)
    {
        if ( Info == null )
            return;

        ulong id = _Args.Achievement.ID;
        // Only achievement IDs 44 to 47 are considered. Offset 0 (44) sends "hand_1", offset 3
        // (47) "hand_2" and offset 1 (45) "hand_3", while offset 2 (46) sends nothing.
        if (id >= 44 && id <= 47)
        {
            switch (id - 44)
            {
                case 0:
					SendEvent("hand_1");
                    break;
                case 3:
					SendEvent("hand_2");
                    break;
                case 1:
					SendEvent("hand_3");
                    break;
            }
        }
    }

    private void SendEvent( string _EventName )
    {
	    // Reads Info.ID; its only caller returns early when Info is null.
	    if(!RemoteConfig.MATDisabled)
		{
			MobileAppTracker.action(Info.ID, _EventName);
		}
	
	    if(!RemoteConfig.AppsFlyerDisabled)
		{
			AppsFlyerBridge.TrackEvent(Info.ID, _EventName);
		}
	}

    private void EventSink_QuestUpdated( QuestUpdatedEventArgs _Args )
    {
        if ( Info == null )
            return;

        // Reported only for a quest that is done but not yet claimed, with the quest ID as the
        // single parameter.
        if ( _Args.Quest.Done && !_Args.Quest.Claimed )
        {
            Dictionary<string, string> questParam = new Dictionary<string, string>();
            questParam.Add( "questID", _Args.Quest.ID.ToString() );

            Adjust.trackEvent( "ADJUST_QUEST_EVENT_TOKEN", questParam );
        }
    }

    private bool TryGetSharedAuthToken(ref string _Token)
    {
        LL("TryGetSharedAuthToken");
        try {
            // Collects the Uri of every configured content provider to query for the last login.
            string[] providers = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
            for (int i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
                providers[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
            _Token = HWUtils.getLastLoginToken(providers);
            // Returns true whenever the call does not throw, even if the token is empty; callers
            // check emptiness separately.
            return true;
        } catch(Exception e) {
            Print.Log("TryGetSharedAuthToken exception: " + e.Message);
        }
        LL("try failed");
        return false;
    }


    private bool TryGetSharedLoginType(ref AccountType _AccountType)
    {
        LL("TryGetSharedLoginType");
        try {
            string[] providers = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
            for (int i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
                providers[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;

            // Compared case-insensitively. "normal" maps to AccountType.Roulette, and the first
            // case succeeds only when AppConfig enables that support. Any other name returns false
            // with _AccountType unchanged.
            switch (HWUtils.getLastLoginType(providers).ToLowerInvariant())
            {
                case "facebook":
                    if (AppConfig.SUPPORT_FACEBOOK)
                    {
                        _AccountType = AccountType.Facebook;
                        return true;                        
                    }
                    break;
                case "guest":
                    _AccountType = AccountType.Guest;
                    return true;
                case "normal":
                    _AccountType = AccountType.Roulette;
                    return true;
                case "odnoklassniki":
                    _AccountType = AccountType.Odnoklassniki;
                    return true;
            }
        } catch (Exception e) {
            Print.Log("GetSharedLoginType exception: " + e.Message);
        }

        LL("try failed");
        return false;
    }

    private void TryGetSharedMagic(ref string _Magic)
    {
		// Only logs and never changes _Magic, so Magic's getter always moves on to the prefs
		// lookup.
		LL("TryGetSharedMagic");        
		LL("try failed");
	}

	#endregion

    public void DoLogin(Network.Packets.Login.ResponseArgs _Response)
    {
        Print.Log(String.Format("Logged player with ID={0} to server ID={1}", _Response.Player.ID, _Response.ServerID));
        
        // Compared before LastUID is overwritten, so device track info is sent only when a
        // different player logs in than last time.
        if(LastUID != _Response.Player.ID)
		    GameManager.instance.SendDeviceTrackInfo();
		
        LastUID = _Response.Player.ID;

        // Replaced before anything reads categories; CurrentPokerDeskCategory, the category
        // lookups and UpdatePersonalArguments all depend on it.
        m_DeskCategoriesGroup = new DeskCategoriesGroup( _Response.RouletteCategories, _Response.BlackjackCategories, _Response.DeskTypes );
        
        // From here on, ID returns the player's ID, which the per-player prefs keys used later in
        // this method need.
        Info = _Response.Player;
        
		LotteryPrize = _Response.Lottery;
        FBBonus = _Response.FBBonus;

        HasFbRegBonus = _Response.HasFbRegBonus;
        
        // Goes through the setter, so the new token is persisted.
        AuthToken = _Response.AuthToken;
        Games = _Response.Games;
        SitNGoTournamentDeskTypes = _Response.SitnGoTournamentDeskType;
        ShootoutTournamentDeskTypes = _Response.ShootoutTournamentDeskType;
        
        Account.LastUID = _Response.Player.ID;
		MaxLotteryWin = _Response.MaxLotteryWin;
        this.DailyBonusInfo = _Response.DailyBonusInfo;
        this.ABTest = _Response.ABTest;
        
        // Guest accounts adopt the login name sent by the server.
        if( LoginType == AccountType.Guest )
            Login = _Response.Player.Login;

        // A player with no stored novice choice who has already played games is marked as not a
        // novice.
        if( !PokerNovice.HasValue && Info.PlayerStats != null && Info.PlayerStats.Games > 0 )
            PokerNovice = false;

        // Non-VIP players have the VIP filter forced to DoNotShowVIP, and that value is persisted.
        if( !_Response.Player.Vip )
            PokerTableVIP = PokerTableVIP.DoNotShowVIP;
        
		AdvertisingManager.instance.ClearAds();

        FriendListProviderSocialManager friendProvider = SocialManager.Instance as FriendListProviderSocialManager;

        if (friendProvider != null)
            friendProvider.LoadInvitedFriendsCache();

        ShopManager.instance.Init( _Response.ShopGroups, _Response.SellCoeff );
        GameManager.instance.CreateConnector();

        FriendManager.instance.Initialize();
        if( PaymentManager.instance != null )
            PaymentManager.instance.Initialize();
        EventManager.instance.Initialize( true );

        RemoteConfig.Load( LoginType == AccountType.Guest );

        if (m_EnableNotificationInfo.CanRequestTokenAfterLogin )
        {
            RemoteNotificationManager.StartRemoteNotifications();            
        }

	    if ( _Response.AccountCreated )
			OnAccountCreated(_Response);
		
		ExternalApp.ShareLoginData();
		
        TryChangeRouletteMaxAmount( Info.Amount );

        AutoLogin = true;
        
        // FIRST_LOGIN_KEY is per player and defaults to 1, so this branch runs once per player ID.
        // It records the start-up date, clears the flag and shows the play-now tutorial only at
        // level 3 or below.
        if( PlayerPrefsController.GetInt( FIRST_LOGIN_KEY, 1 ) == 1 )
        {
            this.StartUpDate = DateTime.Now;
            PlayerPrefsController.SetInt( FIRST_LOGIN_KEY, 0 );
            UIPlayNowTutorial.NeedToShow = Info.Level <= 3;
        }
        
		if(!RemoteConfig.MATDisabled
           && Info != null)
		{
            MobileAppTracker.login(Info.ID);
		}

        StatisticManager.LogDiffData();

        if (RemoteConfig.LogInstalledApps)
        {
            StatisticManager.LogInstalledApps();
        }

        StatisticManager.LogConnectionStart();

        OffersManager.SetUserID( ID );
        OffersManager.SetUserAmount( Info );
        ChartBoostManager.SetUserID( ID );

        // Loads per-player options now that Info and the category group are set; it also raises
        // the max played category to the highest affordable one.
        UpdatePersonalArguments();
        // If the player no longer has VIP, the VIP skin is turned off and the atlases are rebuilt.
        if(_Response.Player != null && AppConfig.SUPPORT_VIP && EnableVipSkin 
            && !_Response.Player.Vip)        
        {
            EnableVipSkin = false;
            UIRuntimeAtlas.DefragmentateAtlases(true);
        }
        DailyQuestManager.Init( _Response.Quests );
        UIMultiviewTutorial.Restore();
        m_SocialLoginRewardInfo.Init();

        MetricsManager.instance.Send( MetricsEventType.LOGIN, new Dictionary<string, string>() { { "uid", LastUID.ToString() } } );
	}

    public void DoLogout( bool _Quit = false )
    {
        Print.Log( "Logout player with ID=" + ID );

        StatisticManager.LogConnectionStop();
		EventManager.instance.ClearEventQueue();

		// Destroying the holder lets DialogHolder create a fresh one on next access.
		if ( m_DialogHolder != null )
        {
			GameObject.DestroyImmediate( m_DialogHolder.gameObject );
        }

        // Social logout happens only when the current login type matches the social manager's
        // type.
        if ( SocialManager.Instance != null && LoginType == SocialManager.Instance.AccountType )
            SocialManager.Instance.Logout( _Quit );

        RemoteNotificationManager.StopRemoteNotifications();

        if( FriendManager.instance != null ) 
            FriendManager.instance.Unitialize();

        if( PaymentManager.instance != null ) 
            PaymentManager.instance.Uninitialize();

        if( OffersManager.instance != null ) 
            OffersManager.instance.Uninitialize();

        if( ComplaintManager.instance != null )
            ComplaintManager.instance.Uninitialize();

        if( ExtensionUINode.IsNotNULL( MultiviewManager.instance ) )
            MultiviewManager.instance.ResetLockButton();
        
		switch( LoginType )
		{
		case AccountType.Guest:
			break;
		// The two non-guest types listed here clear FBBonus; Guest keeps it.
		case AccountType.Roulette:
        case AccountType.Facebook:
            FBBonus = 0;
			break;
		}
        
        if( Connector.instance != null )
            GameObject.DestroyImmediate( Connector.instance.gameObject );
        
        // After this, ID reads as ulong.MaxValue and members that need Info return early.
        Info = null;
        ABTest = ABTest.Default;
        m_DeskCategoriesGroup.Reset();

		// Quitting stores 0 as LastUID, so the next login compares against 0 rather than the
		// previous player.
		if ( _Quit == true )
        {
			LastUID = 0;
        }
    }

    #region GameEnabled.
    public bool IsGameEnabled( GameID _ID )
    {
        // Uses the first matching game; a game not in the list counts as disabled.
        foreach( GameInfo gameInfo in Games )
            if( gameInfo.ID == _ID )
                return gameInfo.Enabled;

        return false;
    }

    public string GetTitleByGameID( GameID _ID )
    {
        GameInfo gameInfo = GetInfoByGameID( _ID );
        return gameInfo != null ? gameInfo.Title : string.Empty;   
    }

    /// <summary>
    /// Linear search that returns null when the game is absent; GetTitleByGameID turns that null
    /// into an empty string.
    /// </summary>
    public GameInfo GetInfoByGameID( GameID _ID )
    {
        foreach( GameInfo gameInfo in Games )
        {
            if( gameInfo.ID == _ID )
                return gameInfo;
        }

        return null;
    }


    public GameInfo GetInfoByGameName( string _Name )
    {
        foreach( GameInfo gameInfo in Games )
        {
            // The name match ignores case by lowering both sides with the invariant culture; the
            // first match or null is returned.
            if( gameInfo.Name.ToLowerInvariant() == _Name.ToLowerInvariant() )
            {
                return gameInfo;
            }
        }
        
        return null;
    }   
	
	#endregion

	#region Login counter.
	public void IncreaseLoginCounter()
	{
		// Stops at int.MaxValue instead of wrapping to a negative count.
		if ( m_LoginCounter < int.MaxValue )
        {
			LoginCounter = m_LoginCounter + 1;
        }

        // The second counter advances only when a profile is loaded and the player is at level 10
        // or higher.
        if ( Info != null && Info.Level >= 10 && m_LoginCounterAfter10Lvl < int.MaxValue )
        {
            LoginCounterAfter10Lvl = m_LoginCounterAfter10Lvl + 1;
        }

        // The social login reward keeps its own counter and is advanced on every call.
        m_SocialLoginRewardInfo.IncreaseLoginCounter();
	}
	#endregion
	
	public void SetDefaultDifficulty()
	{
        // Picks the desk type whose small blind is closest to one thousandth of RealAmount. For
        // example, RealAmount 50000 gives a target of 50, and small blinds 10, 40 and 100 give
        // distances 40, 10 and 50, so index 1 is chosen. Strict < keeps the first of equal
        // distances, and an empty list leaves index 0.
        double min = double.PositiveInfinity;
        int index = 0;

        for ( int i = 0; i < PokerDeskTypes.Length; i++ )
        {
            double currentMin = System.Math.Abs( PokerDeskTypes[i].SmallBlind - Info.RealAmount / 1000 );
            if ( currentMin < min )
            {
                min = currentMin;
                index = i;
            }
        }

        // Assigned through the setter, so the chosen index is persisted.
        PokerDeskCategoryID = index;
	}

    #region Desk category groups.
    #region DeskCategoriesGroup.

    private DeskCategoriesGroup m_DeskCategoriesGroup = new DeskCategoriesGroup();
    #endregion

    #region SocialLoginRewardInfo.

    private SocialLoginRewardInfo m_SocialLoginRewardInfo = new SocialLoginRewardInfo();
    public SocialLoginRewardInfo SocialLoginRewardInfo
    {
        get { return m_SocialLoginRewardInfo; }
    }
    #endregion
    #endregion

    #region Personal options
	
	private static readonly string RAISE_TUTORIAL_SEEN_KEY = "RAISE_TUTORIAL_SEEN";

	private bool m_RaiseTutorialSeen;
	
	public bool RaiseTutorialSeen
	{
		get
		{
			return m_RaiseTutorialSeen;
		}
		
		set
		{
			PlayerPrefsController.SetInt( RAISE_TUTORIAL_SEEN_KEY, 1 );
			m_RaiseTutorialSeen = value;
		}
	}
	
	#region Personal International option

	private PushTokenType m_PushTokenType;
	/// <summary>
	/// Held only in memory; nothing here stores it.
	/// </summary>
	public PushTokenType PushTokenType
	{
		get
		{
			return m_PushTokenType;
		}
		set
		{
			m_PushTokenType = value;
		}
	}
	
	#endregion
	
	private void UpdatePersonalArguments()
	{
		// Treated as seen if the key exists at all or the player is above level 3.
		m_RaiseTutorialSeen 		= PlayerPrefsController.HasKey( RAISE_TUTORIAL_SEEN_KEY ) || Info.Level > 3;
		// The current in-memory count is the default when nothing is stored.
		m_LoginCounter 				= PlayerPrefsController.GetInt( LOGIN_COUNTER_KEY, LoginCounter );
        m_LoginCounterAfter10Lvl = PlayerPrefsController.GetInt(LEVEL10_LOGIN_COUNT, m_LoginCounterAfter10Lvl);
		m_EnableSpeechKit 			= MutualPlayerPrefs.GetVREnabled( m_EnableSpeechKit ? 1 : 0 ) == 1;
        // Multiview is on only if the stored preference allows it and the player has reached
        // RemoteConfig's level restriction; the default comes from AppConfig.
        m_EnableMultiview = MutualPlayerPrefs.GetEnableMultiview(AppConfig.MULTIVIEW_DEFAULT_STATE ? 1 : 0) == 1
            && Info != null && Info.Level >= RemoteConfig.MultiscreenLevelRestriction;
		m_EnableFriendsOnlineStatuses 
									= MutualPlayerPrefs.GetEnableFriendsOnlineStatuses( m_EnableFriendsOnlineStatuses ? 1 : 0 ) == 1;
		m_EnableGifts				= MutualPlayerPrefs.GetEnableGifts( m_EnableGifts ? 1 : 0 ) == 1;
		m_EnableVibration 			= MutualPlayerPrefs.GetEnableVibration( m_EnableVibration ? 1 : 0 ) == 1 ;
		m_BlackjackTutorialPassed	= PlayerPrefsController.GetInt( BLACKJACK_TUTORIAL_PASSED, m_BlackjackTutorialPassed ? 1 : 0 ) == 1;
        m_EnableBlockChat = PlayerPrefsController.GetInt(ENABLE_BLOCK_CHAT_KEY, m_EnableBlockChat ? 1 : 0) == 1;
		m_EnableCardHints = MutualPlayerPrefs.GetEnableCardHints(m_EnableCardHints ? 1 : 0) == 1;
		// Enum.Parse throws if a stored name matches no member of the enum; the default is the
		// current value's name.
		m_MultiPlayToggle			= (UILobbyController.GameMode) System.Enum.Parse( typeof( UILobbyController.GameMode ), PlayerPrefsController.GetString( MULTIPLAY_TOGGLE_KEY, m_MultiPlayToggle.ToString() ) );
		m_RouletteTypeChoose 		= (RouletteType) System.Enum.Parse( typeof( RouletteType ), PlayerPrefsController.GetString( ROULETTE_TYPE_CHOOSE_KEY, m_RouletteTypeChoose.ToString() ) );
		m_RouletteCategoryID 		= PlayerPrefsController.GetInt( ROULETTE_CATEGORY_ID_KEY, Category.INVALID_ID );
        m_BlackjackCategoryID       = PlayerPrefsController.GetInt(BLACKJACK_CATEGORY_ID_KEY, Category.INVALID_ID);
		m_MaxPlayedBlackjackCategoryID = PlayerPrefsController.GetInt( MAX_PLAYED_BJ_CATEGORY_KEY, Category.INVALID_ID );
		m_MaxPlayedRouletteDeskCategoryID = PlayerPrefsController.GetInt( MAX_PLAYED_ROULETTE_CATEGORY_KEY, Category.INVALID_ID );
		m_MaxPlayedPokerDeskCategoryID = PlayerPrefsController.GetInt( MAX_PLAYED_POKER_CATEGORY_KEY, DeskType.INVALID_ID );
		// The setter only raises, so this lifts the stored max played category to the highest one
		// the current balance affords and never lowers it.
		SetMaxPlayedDeskCategoryID( AppConfig.GAME_ID, GetMaxAvailableDeskCategoryID( AppConfig.GAME_ID, Info.Amount ) );
		
		if( AppConfig.IS_ROULETTE )
		{
			m_ShowFullTables 	= PlayerPrefsController.GetInt( ROULETTE_TABLE_FULL, m_ShowFullTables ? 1 : 0 ) == 1;
		}
		else if( AppConfig.IS_POKER )
		{
			m_ShowFullTables 	= MutualPlayerPrefs.GetPokerTableFull( m_ShowFullTables ? 1 : 0 ) == 1;
		}
		else 
		{
			m_ShowFullTables 	= PlayerPrefsController.GetInt( "DefaultKey", m_ShowFullTables ? 1 : 0 ) == 1;
		}
		
		m_UseBonus					= MutualPlayerPrefs.GetUseBonus( m_UseBonus ? 1 : 0 ) == 1;
    	// Poker table filters default to 0 when nothing is stored and are cast straight to their
    	// enums.
    	m_PokerTableSeats 			= (PokerTableSeats) MutualPlayerPrefs.GetPokerTableSeats( 0 );
		m_PokerTableSpeed 			= (PokerTableSpeed) MutualPlayerPrefs.GetPokerTableSpeed( 0 );
		m_PokerTableVIP 			= (PokerTableVIP) MutualPlayerPrefs.GetPokerTableVIP( 0 );		
		m_PokerTableDifficulty 		= (PokerTableDifficulty) MutualPlayerPrefs.GetPokerTableDifficulty( 0 );
		m_PokerDeskCategory 		= MutualPlayerPrefs.GetPokerDeskCategory( 0 );
        // Marathon bonus and notification info are initialised last, after the player's options
        // are loaded.
        this.m_MarathnDailyBonus.Init();
        this.m_EnableNotificationInfo.Init();
	}
	#endregion

    #region UsePresents
    /// <summary>
    /// m_UseBonus
    /// </summary>
    private bool m_UseBonus = false;

    public bool UseBonus
    {
        get
        {
            return m_UseBonus;
        }

        set
        {
            // Prefs are written only on a change.
            if (m_UseBonus != value)
            {
                MutualPlayerPrefs.SetUseBonus(value ? 1 : 0);
            }
            m_UseBonus = value;
        }
    }
    #endregion

	#region GenerateMagic.
	private string GenerateMagic()
	{
		// Получить случайную строчку из 16-чных символов.
		byte[] randomBytes = new byte[16];
		RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
		rng.GetBytes( randomBytes );
		
		StringBuilder randomHexStringBuilder = new StringBuilder();
		string hexAlphabet = "0123456789abcdef";
		
		// Each byte is reduced modulo 16 to one hex character, giving a 16-character string.
		for(int i = 0; i < 16; i++ )
		{
			randomHexStringBuilder.Append( hexAlphabet[ randomBytes[i] % 16 ] );
		}
		
		string randomHexString = randomHexStringBuilder.ToString();
		
		// Вычислить хэш: device_unique_id + случайная строка.
		string deviceUID = SystemInfo.deviceUniqueIdentifier;

		string readyForHashString = deviceUID + randomHexString;

        SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
        // SHA-1 yields 20 bytes. With two hex digits per byte (PadLeft keeps leading zeros), the
        // result is "U_" followed by 40 characters, 42 in all.
        byte[] deviceMagic = sha1.ComputeHash(Encoding.Default.GetBytes(readyForHashString));
		
		// Добавить результирующий хэш префиксом U_.
		string deviceMagicHash = "U_";
		
		for ( int i = 0; i < deviceMagic.Length; i++ )
		{
			deviceMagicHash += System.Convert.ToString( deviceMagic[i], 16 ).PadLeft( 2, '0' );
		}
		
		Print.Log( "Generated magic number." );
		
		// Вернуть результат.
		return deviceMagicHash;
	}
	#endregion

	private void LL(string _L)
	{
		// Trace helper that prefixes messages with "[LL]"; it logs each step of the shared-login
		// checks.
		Print.Log("[LL] " + _L);
	}

	private void OnAccountCreated( Network.Packets.Login.ResponseArgs _Response )
	{
		// Account creation is forwarded only when the social manager handles the current login
		// type.
		if ( SocialManager.Instance.AccountType == LoginType )
			SocialManager.Instance.OnCreateAccount(_Response);
	}
}
