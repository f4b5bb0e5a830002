/*
 * Loads per-currency formatting rules from the "ISO-4217" text resource once and keeps them in a
 * static dictionary keyed by alphabetic code. Instances hold a user currency code, two USD
 * exchange rates and that currency's formatting node, either given directly or parsed from a JSON
 * string. UsdPriceToString multiplies a USD price by UsdExchangeReverse and formats it with the
 * node's separators, the shared number format and the currency template.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CurrencyInfo
{
	public readonly string UserCurrency;
	public readonly double UsdExchange;
	public readonly double UsdExchangeReverse;

	public class Iso4217Node
	{
		public NumberFormatInfo NumericFormat { get; set; }
		public string NumberFormat { get; set; }
		public string CurrencyFormat { get; set; }
	}

	public Iso4217Node IsoNode;

	private static Dictionary<string, Iso4217Node> m_CurrencyCodes;
	public static Dictionary<string, Iso4217Node> CurrencyFormats
	{
		get
		{
			// Loaded on first access only. If loading fails, an empty dictionary is cached, so the
			// resource is not read again.
			if (m_CurrencyCodes == null)
			{
				m_CurrencyCodes = LoadCurrencyFormats() ?? new Dictionary<string, Iso4217Node>();
			}
			return m_CurrencyCodes;
		}
	}

	private static Dictionary<string, Iso4217Node> LoadCurrencyFormats()
	{
		TextAsset _AssetCodes = Resources.Load("ISO-4217") as TextAsset;
		
		if (_AssetCodes == null)
		{
			Print.LogError("Couldn't read currency code configuration!");
			return null;
		}

		Dictionary<string, object> _FormatConfig = MiniJSON.Deserialize(_AssetCodes.text) as Dictionary<string, object>;
		if (_FormatConfig == null)
		{
			Print.LogError("Couldn't decode json: " + _AssetCodes.text);
			return null;
		}

		Dictionary<string, Iso4217Node> _Result = new Dictionary<string, Iso4217Node>(_FormatConfig.Count);

		// One number format string from the top level is shared by every currency. Only the
		// separators and the currency template differ per entry.
		string _UnitNumberFormat = (string)_FormatConfig["NumberFormat"];
		List<object> _Currencies = _FormatConfig["Currencies"] as List<object>;

		// An entry with a missing key or a wrong type throws inside the try, is logged and
		// skipped, and the rest still load. A repeated code overwrites the earlier node.
		foreach (Dictionary<string, object> _Currency in _Currencies)
		{
			try
			{
				string _CurrencyCode = (string)_Currency["AlphabeticCode"];
				Iso4217Node _Node = new Iso4217Node();
				// InvariantCulture's NumberFormatInfo is read-only, so a clone is needed before
				// the separators can be set.
				NumberFormatInfo _NumberFormatInfoDefault = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
				_NumberFormatInfoDefault.NumberDecimalSeparator = (string)_Currency["DecimalSeparator"];
				_NumberFormatInfoDefault.NumberGroupSeparator = (string)_Currency["GroupSeparator"];
				_Node.NumericFormat = _NumberFormatInfoDefault;
				_Node.CurrencyFormat = (string)_Currency["CurrencyFormat"];
				_Node.NumberFormat = _UnitNumberFormat;
				_Result[_CurrencyCode] = _Node;
			}
			catch (Exception e)
			{
				Print.LogException(e);
			}
		}

		return _Result;
	}

	public CurrencyInfo(string _UserCurrency, double _UsdExchange, double _UsdExchangeReverse, Iso4217Node isoNode)
	{
		UserCurrency = _UserCurrency;
		UsdExchange = _UsdExchange;
		UsdExchangeReverse = _UsdExchangeReverse;
		IsoNode = isoNode;
	}

	public CurrencyInfo(string _CurrencyJSON)
	{
		Dictionary<string,object> _CurrencyInfo = MiniJSON.Deserialize(_CurrencyJSON) as Dictionary<string, object>;

		try
		{
			UserCurrency = (string)_CurrencyInfo["user_currency"];
			// An unknown code is thrown on purpose so it takes the same USD fallback as malformed
			// JSON. A null deserialize result also throws here.
			if (!CurrencyFormats.ContainsKey(UserCurrency))
			{
				throw new Exception("Unsupported currency code: " + UserCurrency);
			}

			// Rates are converted from JSON floats or integers alike.
			UsdExchange = Convert.ToDouble(_CurrencyInfo["usd_exchange"], CultureInfo.InvariantCulture);
			UsdExchangeReverse = Convert.ToDouble(_CurrencyInfo["usd_exchange_inverse"], CultureInfo.InvariantCulture);
		}
		catch(Exception e)
		{
			Print.LogException(e);

			// Resets every field even if some parsed, so a partly read JSON never mixes its
			// currency with default rates.
			UserCurrency = "USD";
			UsdExchange = 1d;
			UsdExchangeReverse = 1d;
		}
		
		// The USD fallback can itself be absent from the formats, for example when the resource
		// failed to load. IsoNode then stays null.
		if (CurrencyFormats.ContainsKey(UserCurrency))
		{
			IsoNode = CurrencyFormats[UserCurrency];
		}
	}

	public string UsdPriceToString(double _UsdPrice)
	{
		// Example: with UsdExchangeReverse 2.5, a USD price of 4 becomes 10.
		double _Price = _UsdPrice * UsdExchangeReverse;

		if (IsoNode == null)
		{
			// Without a node, the number is grouped with the current culture's separators and has
			// at most two decimals, e.g. 1234.5 gives "1,234.5" under an invariant-like culture.
			return _Price.ToString("#,##0.##");
		}

		string _FormattedPrice = _Price.ToString(IsoNode.NumberFormat, IsoNode.NumericFormat);

		// The formatted number is inserted into the currency's template string.
		return Utility.StringFormat(IsoNode.CurrencyFormat, _FormattedPrice);
	}
}
