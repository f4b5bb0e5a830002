/*
 * Builds a player's profile from a PLAYER XML element, picks a game-specific subclass through
 * Parse, and provides display helpers for online state, last login and location. Equality and
 * hashing use only ID, so two instances with the same ID are equal whatever else differs. CopyFrom
 * refreshes one instance from another by reflection, but only when the IDs match. It keeps the
 * receiver's own Achievements, Properties and PropertiesQty and deep-copies PlayerStats.
 * PlayerStatsInfo carries game counts and is cloned the same reflective way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Informacija za igraca.
/// </summary>
public class PlayerInfo
{
	public const ulong INVALID_ID = ulong.MaxValue;
    /// <summary>
    /// The constructor swaps the nick of SUPPORT_ID for AppConfig.CLUB_NAME, and UseSupportAvatar
    /// treats both support IDs alike.
    /// </summary>
    public const ulong SUPPORT_ID = 1ul;
    public const ulong VIP_SUPPORT_ID = 2ul;

	/// <summary>
	/// Each member is a distinct bit, so values can be OR-combined, e.g. Nick | Coins gives 1 + 4 =
	/// 5.
	/// </summary>
	[Flags]
	public enum PropertyFlag
	{
		Nick		= 1 << 0,
		Amount		= 1 << 1,
		Coins		= 1 << 2,
		Level		= 1 << 3,
		Online		= 1 << 4,
		Id			= 1 << 5,
		Location	= 1 << 6,
		Status		= 1 << 7,
		Game		= 1 << 8
	}

	/// <summary>
	/// ID igraca.
	/// </summary>
	public ulong ID;

	/// <summary>
	/// Ime igraca.
	/// </summary>
	public string Nick;

	/// <summary>
	/// Igracki fuseki
	/// </summary>
	public double Amount;
	
	public double RealAmount;
    public double DAmount;

	/// <summary>
	/// Igracko osvojeno zlato na turnirima
	/// </summary>
    public double Gold;

	/// <summary>
	/// Nivo igraca.
	/// </summary>
	public int Level;

	/// <summary>
	/// URL za avatar igraca.
	/// </summary>
	public string Avatar = string.Empty;

	/// <summary>
	/// Status of Player.
	/// </summary>
	public string Status;

	/// <summary>
	/// Email of Player.
	/// </summary>
	public string EMail;
    
	/// <summary>
	/// Posiduje li igrac privilegiju za slanje poziva za igru drugim igracima?
	/// </summary>
	public bool Inviteable;

	/// <summary>
	/// Login igraca.
	/// </summary>
	public string Login;

    public int LotteryTicketsNum;
    public bool OfficialSupport;

    public System.DateTime LastLogin;

    public bool Vip;
    public double VipExpires;

    public AccessLevel AccessLevel;

	/// <summary>
	/// Grad
	/// </summary>
	public string City;

	/// <summary>
	/// Drzava
	/// </summary>
	public string Country;
    
	/// <summary>
	/// Da li je igrac lokalizovan od strane GeoIP
	/// </summary>
	[XmlIgnore]
	public bool IsLocate;

	/// <summary>
	/// Izabrani poklon.
	/// </summary>
	public Property Gift;
    
	/// <summary>
	/// Nizovi
	/// </summary>
	[XmlIgnore]
	public List<Achievement> Achievements;
	
	/// <summary>
	/// Not filled by the constructor, so it stays null until assigned; while null, AddProperty and
	/// RemoveProperty change nothing and return 0.
	/// </summary>
	[XmlIgnore]
	public List<Property> Properties;

	/// <summary>
	/// Broj itema u svim propertijima igraca sa serera.
	/// </summary>
	[XmlIgnore]
	public int PropertiesQty;
    
	/// <summary>
	/// Igrac je online
	/// </summary>
	public bool Online;

	/// <summary>
	/// Igrac je u igri.
	/// </summary>
	[XmlIgnore]
	public bool InGame;

	/// <summary>
	/// ID igre u kojoj je igrac aktivan
	/// </summary>
	public GameID OnlineGID = GameID.INVALID;

    /// <summary>
    /// Null when the XML has no PLSTATS child.
    /// </summary>
    public PlayerStatsInfo PlayerStats;

	/// <summary>
	/// Konstruktor.
	/// </summary>
	/// <param name="_Player">XML informacije o igracu</param>
	public PlayerInfo(XElement _Player)
	{
		// A missing node is an error, not an empty player.
		if (_Player == null)
		{
			throw new Exception("Error in XML-response format: Node PLAYER not found");
		}

		var lDesks = _Player.SelectElements("DESKS/DESK");
		var lAllGifts = _Player.SelectSingleElement("GIFTS");

		// ID is read first because the nick choice below depends on it.
		ID					= _Player.GetULongAttr("ID");
		
		if(ID != SUPPORT_ID)
			Nick				= _Player.GetStrAttr("NICK", string.Empty);
        else
            Nick = AppConfig.CLUB_NAME;

		var lPlayerStats = _Player.SelectSingleElement("PLSTATS");
		PlayerStats			= lPlayerStats != null? new PlayerStatsInfo(lPlayerStats) : null;
		Amount				= _Player.GetDoubleAttr("AMOUNT", 0);
		// Read after Amount so that a missing REALAMOUNT falls back to the parsed amount, e.g.
		// AMOUNT="50" with no REALAMOUNT gives 50.
		RealAmount			= _Player.GetDoubleAttr("REALAMOUNT", Amount);
		DAmount				= _Player.GetDoubleAttr("D_AMOUNT", 0);
		Avatar				= _Player.GetStrAttr("AVATAR", string.Empty);
		Level				= _Player.GetIntAttr("LEVEL", 0);
		City				= _Player.GetStrAttr("CITY", string.Empty);
		Country				= _Player.GetStrAttr("COUNTRY", string.Empty);
		Status				= _Player.GetStrAttr("STATUS", string.Empty);
		EMail				= _Player.GetStrAttr("EMAIL", string.Empty);
        // Read with the long getter and widened into the double field.
        Gold				= _Player.GetLongAttr("GOLD_AMOUNT", 0);
		Online				= _Player.GetBoolAttr("ONLINE", false);
		// The default uint.MaxValue is widened to ulong before the cast to GameID.
		OnlineGID			= (GameID)_Player.GetULongAttr("GID", uint.MaxValue);
		Inviteable			= _Player.GetBoolAttr("INVITABLE", false);
		// True as soon as there is at least one DESKS/DESK child.
		InGame				= lDesks != null && lDesks.Any();
		// Only the ACTIVE attribute of GIFTS is kept, as the TypeID of a new Property.
		Gift				= lAllGifts != null? new Property { TypeID = lAllGifts.GetStrAttr("ACTIVE", string.Empty) } : null;
		Login				= _Player.GetStrAttr("REAL_LOGIN", string.Empty);
        Vip					= _Player.GetBoolAttr("VIP", false);
        VipExpires			= _Player.GetDoubleAttr("VIPEXPIRES", 0);
        LotteryTicketsNum   = _Player.GetIntAttr("LOTTERY_TICKETS", 0);
        // The integer MODERATOR attribute is cast straight to AccessLevel, with USER when absent.
        AccessLevel			= (AccessLevel)_Player.GetIntAttr("MODERATOR", (int)AccessLevel.USER);
        // Defaults to the current time, so a missing value shows as today in LastLoginToString.
        LastLogin			= _Player.GetDateTimeAttr("LASTLOGIN", HWUtils.getTime());
        OfficialSupport		= _Player.GetBoolAttr("OFFICIAL_SUPPORT", false);
	}

    /// <summary>
    /// Leaves every field at its default except Avatar and OnlineGID, which have initializers;
    /// Clone starts from this.
    /// </summary>
    public PlayerInfo()
    {
    }

    // check if player is friend of account owner
    public bool IsFriend
    {
        get { return FriendManager.instance.IsFriend(ID); }
    }

    // check if player is identiacal with account owner (same user ID)
    public bool IsAccount
    {
        // Both Account.instance and its Info must exist before the ID comparison is made.
        get { return Account.instance != null && Account.instance.Info != null && ID == Account.instance.ID; }
    }

    public bool UseSupportAvatar
    {
        get { return ID == PlayerInfo.SUPPORT_ID || ID == PlayerInfo.VIP_SUPPORT_ID; }
    }

    public bool UseSupportStatus
    {
        get { return OfficialSupport; }
    }

    public string Location
    {
        // Joins the parts as "City, Country", uses just the one that is set, or returns an empty
        // string when neither is set; while IsLocate is true it returns the localized updating
        // text instead.
        get
        {
            string lLocation = string.Empty;
            
            if (!IsLocate)
            {
                if (!string.IsNullOrEmpty(City))
                {
                    lLocation += City;
                }

                if (!string.IsNullOrEmpty(Country))
                {
                    if (!string.IsNullOrEmpty(lLocation))
                    {
                        lLocation += ", ";
                    }

                    lLocation += Country;
                }
            }
            else
            {
                lLocation = Language.Get("PROFILE_LOCATION_UPDATING");
            }

            return lLocation;
        }
    }

    public bool IsModerator
    {
        // Compares enum values numerically, so any level at or above GAME_MASTER counts.
        get { return AccessLevel >= AccessLevel.GAME_MASTER; }
    }

	/// <summary>
	/// Only roulette, poker and blackjack get a subclass; every other game ID yields a plain
	/// PlayerInfo.
	/// </summary>
	public static PlayerInfo Parse(XElement _Player, GameID _GID)
	{
		switch (_GID)
		{
			case GameID.ROULETTE:
				return new RoulettePlayerInfo(_Player);
			case GameID.POKER:
				return new PokerPlayerInfo(_Player);
			case GameID.BLACKJACK:
				return new BlackjackPlayerInfo(_Player);
			default:
				return new PlayerInfo(_Player);
		}
	}

	public override string ToString()
	{
		var lText = base.ToString();

		// Only the public instance fields declared on PlayerInfo are listed, one per line, after
		// the type name with no separator; subclass fields are not included.
		lText += string.Join("\n", new List<System.Reflection.FieldInfo>(typeof(PlayerInfo).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
			.Select(f => f.Name + " : " + f.GetValue(this)).ToArray());

		return lText;
	}

	public virtual PlayerInfo Clone()
	{
        var lResult = new PlayerInfo();
        // ID must be set first, because CopyFrom copies nothing when the IDs differ.
        lResult.ID = this.ID;
        return lResult.CopyFrom(this);
	}

	public PlayerInfo CopyFrom(PlayerInfo _From)
	{
        // With differing IDs the call returns this unchanged.
        if (_From.ID == ID)
        {
            // These three are saved here and written back at the end, so the reflective copy
            // cannot overwrite the receiver's lists or count.
            var lRestoreAchievements = this.Achievements;
            var lRestoreProperties = this.Properties;
            var lRestorePropertiesQty = this.PropertiesQty;
            var lType1 = _From.GetType();
            var lType2 = this.GetType();
            // Fields are matched by name on the receiver's runtime type, and names it lacks are
            // skipped; constants are skipped because literal fields cannot be set. Reference
            // fields such as Gift end up shared with the source.
            foreach (var lField in lType1.GetFields())
            {
                if (lField.IsLiteral) continue;

                var lField2 = lType2.GetField(lField.Name);
                if (lField2 == null) continue;
                lField2.SetValue(this, lField.GetValue(_From));
            }
            foreach (var lProperty in lType1.GetProperties())
            {
                var lProperty2 = lType2.GetProperty(lProperty.Name);
                // Getter-only properties, such as every property PlayerInfo itself declares, are
                // skipped.
                if (lProperty2 == null || !lProperty2.CanWrite) continue;
                lProperty2.SetValue(this, lProperty.GetValue(_From, null), null);
            }
            // The field loop already copied the PlayerStats reference; replacing it with a clone
            // stops the two instances from sharing stats. If the source's stats are null, the
            // receiver's become null too.
            if(_From.PlayerStats != null)
                this.PlayerStats = _From.PlayerStats.Clone();

            this.Achievements = lRestoreAchievements;
            this.Properties = lRestoreProperties;
            this.PropertiesQty = lRestorePropertiesQty;
        }

        return this;
	}

	public enum State
	{
		InGame,
		Lobby,
		Offline,
		Support
	}

	public State GetState()
	{
		// Support is never returned here; StateToString maps it to an empty string.
		return Online ? (InGame? State.InGame : State.Lobby) : State.Offline;
	}

	public static string StateToString(State _State)
	{
		switch (_State)
		{
			case State.InGame:
				return Language.Get("PROFILE_PLAYER_STATUS_INGAME");

			case State.Lobby:
				return Language.Get("PROFILE_PLAYER_STATUS_LOBBY");

			case State.Offline:
				return Language.Get("PROFILE_PLAYER_STATUS_OFFLINE");

			default:
				return string.Empty;
		}
	}

	public static string LastLoginToString(DateTime _LastLogin)
	{
		// Buckets by elapsed time: 3.5 days gives "days ago" with 3, 10 days gives weeks 10/7 = 1,
		// 45 days gives months 45/30 = 1, and 400 days gives years 1. A future date gives a
		// negative span, which falls under one day and shows as today.
		var lTimeSpan = HWUtils.getTime() - _LastLogin;
		if (lTimeSpan < TimeSpan.FromDays(1)) return Language.Get("LAST_ACTION_TODAY");
		if (lTimeSpan < TimeSpan.FromDays(2)) return Language.Get("LAST_ACTION_YESTERDAY");
		if (lTimeSpan < TimeSpan.FromDays(7)) return Utility.StringFormat(Language.Get("LAST_ACTION_DAYS_AGO"), (int)lTimeSpan.TotalDays);
		if (lTimeSpan < TimeSpan.FromDays(30)) return Utility.StringFormat(Language.Get("LAST_ACTION_WEEKS_AGO"), (int)(lTimeSpan.TotalDays / 7));
		if (lTimeSpan < TimeSpan.FromDays(365)) return Utility.StringFormat(Language.Get("LAST_ACTION_MONTHS_AGO"), (int)(lTimeSpan.TotalDays / 30));
		return Utility.StringFormat(Language.Get("LAST_ACTION_YEARS_AGO"), (int)(lTimeSpan.TotalDays / 365));
	}

	public static Color StateToColor(State _State)
	{
		switch (_State)
		{
			case State.InGame:
				return Utility.CreateColor(108, 164, 73);

			case State.Lobby:
				return Utility.CreateColor(200, 202, 209);
				
			case State.Offline:
				// The alpha of 128 makes offline players appear half transparent.
				return Utility.CreateColor(255, 255, 255, 128);
				
			default:
				return Color.white;
		}
	}

	/// <summary>
	/// Dodavanje itema u property igraca
	/// </summary>
	/// <param name="_Items">Itemi za dodavanje</param>
	/// <returns>Broj dodatih itema</returns>
	public int AddProperty(params Property[] _Items)
	{
		// Skips any item whose ID is already listed, including a repeat within _Items, since an
		// earlier copy is found by the lookup. PropertiesQty is not updated.
		var lResult = 0;

		if (Properties != null)
		{
			foreach (var lItem in _Items)
			{
				var lEntry = lItem;
				if (Properties.Find(e => e.ID == lEntry.ID) == null)
				{
					Properties.Add(lEntry);
					lResult++;
				}
			}
		}

		return lResult;
	}

	/// <summary>
	/// Oduzimanje itema iz property igraca
	/// </summary>
	/// <param name="_Items">Itemi za izbacivanje</param>
	/// <returns>Broj izbacenih itema </returns>
	public int RemoveProperty(params Property[] _Items)
	{
		var lResult = 0;

		if (Properties != null)
		{
			foreach (var lItem in _Items)
			{
				var lEntry = lItem;
				// Every entry with that ID is removed, but each input item adds at most 1 to the
				// count; a repeated item is no longer found and is not counted.
				if (Properties.Find(e => e.ID == lEntry.ID) != null)
				{
					Properties.RemoveAll(e => e.ID == lEntry.ID);
					lResult++;
				}
			}
		}

		return lResult;
	}

	public void ResetProperty()
	{
		Properties = null;
		PropertiesQty = 0;
	}

	public bool HasComplaint(ComplaintManager.ComplaintType _Complaint)
	{
		// Looked up in the ComplaintManager singleton by ID only.
		return ComplaintManager.instance.HasComplaint(ID, _Complaint);
	}

	public override bool Equals(object obj)
	{
		// The type test also rejects null.
		if (obj == null || !(obj is PlayerInfo))
		{
			return false;
		}

		return ID == ((PlayerInfo)obj).ID;
	}

	public override int GetHashCode()
	{
		return ID.GetHashCode();
	}

	public static bool operator ==(PlayerInfo _PlayerInfo1, PlayerInfo _PlayerInfo2)
	{
		// object.Equals returns true for two nulls and false for one null before it calls the
		// virtual Equals, and it never calls == again.
		return object.Equals(_PlayerInfo1, _PlayerInfo2);
	}

	public static bool operator !=(PlayerInfo _PlayerInfo1, PlayerInfo _PlayerInfo2)
	{
		return !object.Equals(_PlayerInfo1, _PlayerInfo2);
	}
}

/// <summary>
/// Matches PlayerInfo.Equals by comparing only ID, for use in hashed collections or LINQ set
/// operations.
/// </summary>
public class PlayerInfoEqualityComparer : IEqualityComparer<PlayerInfo>
{
	public bool Equals(PlayerInfo x, PlayerInfo y)
	{
		return x.ID == y.ID;
	}

	public int GetHashCode(PlayerInfo obj)
	{
		return obj.ID.GetHashCode();
	}
}

public class PlayerStatsInfo
{
    public int Games;
    public int GamesWon;

    public PlayerStatsInfo(XElement _PlayerStats)
    {
        // Missing attributes count as 0.
        Games = _PlayerStats.GetIntAttr("GAMES", 0);
        GamesWon = _PlayerStats.GetIntAttr("GAMESWON", 0);
    }

    public PlayerStatsInfo()
    {
    }

    public PlayerStatsInfo Clone()
    {
        PlayerStatsInfo lResult = new PlayerStatsInfo();
        return lResult.CopyFrom(this);
    }

    public PlayerStatsInfo CopyFrom(PlayerStatsInfo _From)
    {
        // Unlike PlayerInfo.CopyFrom, this copies every public field by name with no identity
        // check.
        var lType1 = _From.GetType();
        var lType2 = this.GetType();
        foreach (var lField in lType1.GetFields())
        {
            var lField2 = lType2.GetField(lField.Name);
            if (lField2 == null) continue;
            lField2.SetValue(this, lField.GetValue(_From));
        }
        return this;
    }
}
