/*
 * Builds the login command and turns the server's login reply into one Login.ResponseArgs. The
 * constructor appends A/B-test and client-session arguments to the command. ResponseParser checks
 * the CODE attribute of /R/R and, on OK, calls GetLoginResponseArgs, which runs the static parse
 * helpers over the /R/P subtree and stores the result in m_LoginResponseArgs. The Success closure
 * reads that field when it runs. Parsing also writes the reply's SID into StatisticManager, and
 * the next login command picks it up through GetClientSessionID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Linq;


namespace Network.Packets
{
	public class LoginBase : Packet
	{
		/// <summary>
		/// Assigned only at the end of GetLoginResponseArgs, so it stays null after an error reply
		/// or a parse that threw.
		/// </summary>
		Login.ResponseArgs m_LoginResponseArgs;


		/// <summary>
		/// The command text is fixed here at construction: LOGIN_PARAMS, then " -Ta,b" when tests a
		/// and b are supported, then " -X" plus the session ID if one is stored. Success goes to
		/// the base as null and is then replaced by a closure, so the callback can receive the
		/// parsed arguments.
		/// </summary>
		protected LoginBase( string _Command, Action<Login.ResponseArgs> _Success, Action<String> _Failed, Action _Cancelled, bool _Resend = false ) : base(
				                                                                                                                                  _Command  + " " + AppConfig.LOGIN_PARAMS + GetABTestParams() + GetClientSessionID(),
				                                                                                                                                  null,
				                                                                                                                                  _Failed,
				                                                                                                                                  _Cancelled,
				                                                                                                                                  _Resend )
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_LoginResponseArgs );
			};
		}


		/// <summary>
		/// Returns an empty string when there are no supported tests; otherwise it joins them with
		/// commas after " -T", so tests 3 and 7 give " -T3,7".
		/// </summary>
		static string GetABTestParams()
		{
			var supportedABTests = ABTest.SupportedTests;
			return supportedABTests == null || supportedABTests.Count == 0 ? string.Empty : string.Format( " -T{0}", string.Join( ",", supportedABTests.ToArray() ) );
		}


		/// <summary>
		/// Empty while no session ID is stored, so a first login sends no -X argument.
		/// </summary>
		static string GetClientSessionID()
		{
			return string.IsNullOrEmpty( StatisticManager.instance.ClientSessionID ) ? string.Empty : " -X" + StatisticManager.instance.ClientSessionID;
		}


		/// <summary>
		/// Fills a fresh ResponseArgs and publishes it only on the last line, so a throw partway
		/// leaves m_LoginResponseArgs unchanged and lets ResponseParser report a format error.
		/// </summary>
		void GetLoginResponseArgs( XContainer _Packet )
		{
			Login.ResponseArgs aResult = new Login.ResponseArgs();

			XElement aCodeNode = _Packet.SelectSingleElement( "/R/P/CODE" );
			XElement aSocialNode = _Packet.SelectSingleElement( "/R/P/SOCIAL" );

			aResult.RouletteCategories = ParseAllCategories( _Packet.SelectElements( "/R/P/ROULETTE_LOBBY/TABLE_CATEGORIES/CATEGORY" ), GameID.ROULETTE );
			aResult.BlackjackCategories = ParseAllCategories( _Packet.SelectElements( "/R/P/BLACKJACK_LOBBY/TABLE_CATEGORIES/CATEGORY" ), GameID.BLACKJACK );
			aResult.DeskTypes = ParseAllDeskTypes( _Packet.SelectElements( "/R/P/DESKTYPES/DESKTYPE" ) );

			aResult.Player = PlayerInfo.Parse( _Packet.SelectSingleElement( "/R/P/PLAYER" ), AppConfig.GAME_ID );
			// Roulette reads its tables from TABLES/TABLE; every other game reads DESKS/DESK.
			if ( AppConfig.GAME_ID == GameID.ROULETTE )
				aResult.Tables = NetUtils.ParseAllTables( _Packet.SelectElements( "/R/P/TABLES/TABLE" ), AppConfig.GAME_ID );
			else
				aResult.Tables = NetUtils.ParseAllTables( _Packet.SelectElements( "/R/P/DESKS/DESK" ), AppConfig.GAME_ID );

			// ParseAllShopGroups throws when GIFTS is absent, which aborts the whole login parse
			// before SellCoeff reads the same node.
			aResult.ShopGroups = ParseAllShopGroups( _Packet.SelectSingleElement( "/R/P/GIFTS" ) );
			aResult.SellCoeff = _Packet.SelectSingleElement( "/R/P/GIFTS" ).GetFloatAttr( "SELL_COEFF" );

			aResult.Lottery = aCodeNode.GetDoubleAttr( "LOTPRIZE" );
			aResult.FBBonus = aCodeNode.GetDoubleAttr( "FBPRIZE" );
			aResult.AuthToken = aCodeNode.GetStrAttr( "AUTH_TOKEN" );
			// Only the exact value 1 counts as true, here and for ESSENTIAL below.
			aResult.HasFbRegBonus = aCodeNode.GetIntAttr("HAS_FB_REG_BONUS") == 1;

			aResult.SocNetworkAvatar = aSocialNode.GetStrAttr( "BIGAVATAR" );
			aResult.AccountCreated = aSocialNode.GetBoolAttr( "CREATED" );

			aResult.Value = aCodeNode.GetIntAttr( "VALUE", 1 );

			aResult.ServerID = aCodeNode.GetStrAttr( "SERVERID" );

			aResult.EssentialUpdate = aCodeNode.GetIntAttr( "ESSENTIAL" ) == 1;
			aResult.UpdatePath = aCodeNode.GetStrAttr( "UPDATE_URL" );

			// parse games description
			aResult.Games = ParseAllGameInfo( _Packet.SelectElements( "/R/P/GAMES/GAME" ) );

			// parse SNG tournaments
			aResult.SitnGoTournamentDeskType = NetUtils.ParseSitNGoTournaments( _Packet.SelectElements( "/R/P/TN_SNG_DESKTYPES/DESKTYPE" ) );

			// parse SHOOTOUT tournaments
			aResult.ShootoutTournamentDeskType = NetUtils.ParseShootoutTournaments( _Packet.SelectElements( "/R/P/TN_SO_DESKTYPES/TN_SO_DESKTYPEGROUP/DESKTYPE" ) );

			aResult.MaxLotteryWin = aCodeNode.GetDoubleAttr("MAX_LOTTERY_VALUE");
			aResult.Quests = NetUtils.ParseAllQuests( aCodeNode.SelectElements("DAILY_QUESTS/QUEST") );

			// parse Daily bonus if available
			XElement aDailyBonusNode = aCodeNode.SelectSingleElement( "DAILY_BONUS" );
			// The bonus is kept only when remote config allows it and the node exists; otherwise
			// DailyBonusInfo is left unassigned.
			if ( !RemoteConfig.DailyBonusUnavailable && aDailyBonusNode != null )
				aResult.DailyBonusInfo = new DailyBonusInfo( aDailyBonusNode );

			// Parsing AB tests info
			aResult.ABTest = ABTest.Parse(_Packet.SelectElements("/R/P/AB/TEST"));

		    var sessionID = aCodeNode.GetStrAttr( "SID", string.Empty );
		    // A missing or empty SID keeps the stored session ID; a new one is sent by
		    // GetClientSessionID on the next login command.
		    if (!string.IsNullOrEmpty( sessionID )) StatisticManager.instance.ClientSessionID = sessionID;

			m_LoginResponseArgs = aResult;
		}


		/// <summary>
		/// Builds one GameInfo per GAME node. A node that throws while it is read is dropped
		/// silently and the rest still parse. Null input gives an empty array.
		/// </summary>
		static GameInfo[] ParseAllGameInfo( IEnumerable<XElement> _Games )
		{
			List<GameInfo> anGames = new List<GameInfo>();
			if ( _Games != null )
			{
				foreach( XElement aGameNode in _Games )
				{
					try
					{
						GameInfo aGame = new GameInfo
						{
							ID = (GameID)aGameNode.GetULongAttr( "ID" ), 
							Name = aGameNode.GetStrAttr( "NAME" ), 
							Title = aGameNode.GetStrAttr( "TITLE" ), 
							Enabled = aGameNode.GetBoolAttr( "ENABLED" ), 
							IconID = aGameNode.GetULongAttr( "ICON_ID" ), 
							Priority = aGameNode.GetULongAttr( "PRIORITY" ), 
						    New = aGameNode.GetBoolAttr("NEW")
						};

						IEnumerable<XElement> aDevices = aGameNode.SelectElements( "DEVICE" ) as IEnumerable<XElement>;
						if ( aDevices != null )
						{
							string aDeviceString = string.Empty;
							string aFallbackDeviceString = string.Empty;

							aDeviceString = "android";

							// Picks the first DEVICE whose TYPE equals "android" ignoring case, so
							// "Android" also matches. A game with no matching device is still
							// added, just without URLs or a store ID.
							XElement aDevice = aDevices.FirstOrDefault( dev => string.Compare( dev.GetStrAttr( "TYPE" ), aDeviceString, StringComparison.OrdinalIgnoreCase ) == 0 );
							if (aDevice == null && !string.IsNullOrEmpty(aFallbackDeviceString))
								aDevice = aDevices.FirstOrDefault( dev => string.Compare( dev.GetStrAttr( "TYPE" ), aFallbackDeviceString, StringComparison.OrdinalIgnoreCase ) == 0 );
							
							if ( aDevice != null )
							{
								aGame.AppURL = aDevice.GetStrAttr( "APP_URL" );
								aGame.LaunchURL = aDevice.GetStrAttr( "LAUNCH_URL" );
								aGame.AuthURL = aDevice.GetStrAttr( "AUTH_URL" );
							    aGame.StoreID = aDevice.GetStrAttr("STORE_ID");
							}
						}

						anGames.Add( aGame );
					}
					catch( Exception )
					{
					}
				}
			}

			return anGames.ToArray();
		}


		/// <summary>
		/// Returns a Hashtable keyed by category ID. Missing or empty input only logs a warning and
		/// yields an empty table, and so does any GameID other than ROULETTE or BLACKJACK. A
		/// repeated ID makes Hashtable.Add throw; nothing here catches it, so it fails the whole
		/// login parse.
		/// </summary>
		static Hashtable ParseAllCategories( IEnumerable<XElement> _CategoriesNode, GameID _GameID )
		{
			Hashtable anCategories = new Hashtable();
			if ( _CategoriesNode == null || !_CategoriesNode.Any<XElement>()  )
			{
				Print.LogWarning( "Error in LOGIN response format: Cant find all possible categories for " + _GameID );
			}
			else
			{
				foreach( XElement aCategoryNode in _CategoriesNode )
				{
					if ( aCategoryNode != null )
					{
						Category aCategory = null;
						switch( _GameID )
						{
						case GameID.ROULETTE: 
							aCategory = new RouletteCategory( aCategoryNode );
							break;
						case GameID.BLACKJACK: 
							aCategory = new BlackjackCategory( aCategoryNode );
							break;
						}

						if ( aCategory != null )
							anCategories.Add( aCategory.ID, aCategory );
					}
				}
			}
			return anCategories;
		}


		/// <summary>
		/// Missing or empty input logs a warning and yields an empty array. The result is sorted by
		/// SmallBlind, ascending. OrderBy is stable, so desk types with equal blinds keep their
		/// reply order. A DeskType constructor that throws is not caught here.
		/// </summary>
		static DeskType[] ParseAllDeskTypes( IEnumerable<XElement> _DeskTypeNode )
		{
			List<DeskType> anDeskTypes = new List<DeskType>();
			if ( _DeskTypeNode == null || !_DeskTypeNode.Any<XElement>()  )
			{
				Print.LogWarning( "Error in LOGIN response format: Cant find all possible desk types." );
			}
			else
			{
				foreach( XElement aDeskTypeNode in _DeskTypeNode )
				{
					DeskType anDeskType = new DeskType( aDeskTypeNode );
					anDeskTypes.Add( anDeskType );
				}
			}
			anDeskTypes = anDeskTypes.OrderBy( obj => obj.SmallBlind ).ToList();
			return anDeskTypes.ToArray();
		}


		/// <summary>
		/// GIFTS is required, and its absence throws. Each GROUP becomes a ShopClass only if at
		/// least one GIFT parsed, so empty groups disappear; a group that throws while it is read
		/// is skipped.
		/// </summary>
		static ShopClass[] ParseAllShopGroups( XElement _Gifts )
		{
			if ( _Gifts == null )
				throw new Exception( "Error in LOGIN response format: Node GIFTS not found" );

			List<ShopClass> anShopClasses = new List<ShopClass>();
			IEnumerable<XElement> anGroups = _Gifts.SelectElements( "GROUP" );
			if ( anGroups != null )
			{
				foreach( XElement aGroupNode in anGroups )
				{
					try
					{
						string anClassID = aGroupNode.GetStrAttr( "ID" );

						ShopItem[] anShopItems = ParseAllShowItems( anClassID, aGroupNode.SelectElements( "GIFT" ) );
						if ( anShopItems != null && anShopItems.Length > 0 )
						{
							ShopClass aShopClass = new ShopClass
							{
								ID = anClassID, 
								Name = aGroupNode.GetStrAttr( "NAME" ), 
								Icon = aGroupNode.GetStrAttr( "PIC_ID" ), 
								IsProperty = aGroupNode.GetBoolAttr( "PROPERTY" ), 
								IsHidden = aGroupNode.GetBoolAttr( "HIDDEN" ), 
								IsSticky = aGroupNode.GetBoolAttr( "STICKY" ), 
								Items = anShopItems
							};
							anShopClasses.Add( aShopClass );
						}
					}
					catch( Exception )
					{
					}
				}
			}
			return anShopClasses.ToArray();
		}


		/// <summary>
		/// Each item is stamped with its group's ID. A GIFT that throws is dropped and the others
		/// are kept.
		/// </summary>
		static ShopItem[] ParseAllShowItems( string _classID, IEnumerable<XElement> _gifts )
		{
			List<ShopItem> anGifts = new List<ShopItem>();
			if ( _gifts != null )
			{
				foreach( XElement aGiftNode in _gifts )
				{
					try
					{
						ShopItem aGift = new ShopItem
						{
							ClassID = _classID, 
							TypeID = aGiftNode.GetStrAttr( "TYPEID" ), 
							Name = aGiftNode.GetStrAttr( "NAME" ), 
							Icon = aGiftNode.GetStrAttr( "PIC_ID" ), 
							Cost = aGiftNode.GetLongAttr( "VALUE" ), 
							Expiration = aGiftNode.GetIntAttr( "EXPIRATION" ), 
							IsVIP = aGiftNode.GetBoolAttr( "VIP" ), 
							Descr = aGiftNode.GetStrAttr( "DESCRIPTION" ), 
							IsProperty = aGiftNode.GetBoolAttr( "PROPERTY" ), 
							Flippable = aGiftNode.GetBoolAttr( "FLIPPABLE", true )
						};
						anGifts.Add( aGift );
					}
					catch( Exception )
					{
					}
				}
			}
			return anGifts.ToArray();
		}

		/// <summary>
		/// The regex removes each " -p" token up to the next whitespace, so "LOGIN -u1 -pabc -T2"
		/// is logged as "LOGIN -u1 -T2".
		/// </summary>
		public override void OnSendPacket() {
			base.OnSendPacket();

			// The metric is sent after the base send and carries the command text, including the
			// session and A/B parameters, but without the password argument.
			MetricsManager.instance.Send( MetricsEventType.PRELOGIN, new Dictionary<string, string> { { "desired_uid", Account.LastUID.ToString() }, { "command", Regex.Replace( Data, @" -p\S*", string.Empty ) } } );
		}

		/// <summary>
		/// Leaves IsOK and ErrorMSG untouched when /R/R is missing or CODE is neither ERROR nor OK.
		/// IsOK is set only after GetLoginResponseArgs returns, so any exception inside it ends in
		/// the catch with the generic invalid-format message.
		/// </summary>
		public override void ResponseParser( XContainer _Packet )
		{
			try
			{
				XElement aRoot = _Packet.SelectSingleElement( "/R/R" );
				if ( aRoot != null )
				{
					XAttribute anCode = aRoot.Attribute( "CODE" );
					if ( anCode != null )
					{
						if ( anCode.Value == "ERROR" )
						{
							string anErorID = aRoot.GetStrAttr( "ERROR_ID", string.Empty );
							string anMsg = aRoot.GetStrAttr( "MSG", string.Empty );
							// The lookup key is built from ERROR_ID, so ERROR_ID 12 gives
							// LOGIN_ERROR_12, and the server's MSG is passed along.
							ErrorMSG = Language.Get( "LOGIN_ERROR_" + anErorID, true, anMsg );
						}
						else if ( anCode.Value == "OK" )
						{
							GetLoginResponseArgs( _Packet );
							IsOK = true;
						}
					}
					else
						throw new Exception( "Error in LOGIN response format: Cant find 'CODE' attribute in R node" );
				}
			}
			catch( Exception anException )
			{
				Print.LogException( anException );
				ErrorMSG = Language.Get( "ERROR_INVALID_RESPONSE_FORMAT" );
			}
		}
	}
}
