/*
 * Roulette category built either empty from an ID or from an XML category node. It holds per-cell
 * bet limits keyed by the NUMBERS attribute and a total read from BETS. BetsString formats the
 * limits as a compact "$min/max" label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class RouletteCategory : Category
{
	public Dictionary<int, BetMinMax> Bets;

	public RouletteCategory(int _CategoryID) : base (_CategoryID)
	{
		Bets = new Dictionary<int, BetMinMax>();
	}

	public RouletteCategory(XElement _Category) : base(_Category)
	{
		Total = _Category.SelectSingleElement("BETS").GetDoubleAttr("TOTAL");
		Bets  = ParseBetsByCells(_Category.SelectElements("BETS/BET"));
	}

	public string BetsString()
	{
		double minBet = double.MaxValue;
		double maxBet = 0;

		BetMinMax info;
		// Only the limits stored under key 1 are used; when that key is missing, minBet stays
		// double.MaxValue and maxBet stays 0.
		if(Bets.TryGetValue(1, out info))
		{
			minBet = info.MinBet < minBet ? info.MinBet : minBet; 
			maxBet = info.MaxBet > maxBet ? info.MaxBet : maxBet; 
		}

		string minString = Utility.CashToCompactString(minBet);
		string maxString = Utility.CashToCompactString(maxBet);

		return string.Format("${0}/{1}", minString, maxString);
	}

	private static Dictionary<int, BetMinMax> ParseBetsByCells(IEnumerable<XElement> _Types)
	{
		if(_Types == null)
			throw new Exception("Error in LOGIN response format: Node BETS not found");
		
		Dictionary<int, BetMinMax> dict = new Dictionary<int, BetMinMax>();
		foreach(XElement element in _Types)
		{
			// For duplicate NUMBERS values the first BET element is kept. A missing attribute
			// reads as 0, so several such elements collapse into key 0.
			if (dict.ContainsKey(element.GetIntAttr("NUMBERS", 0)))
			{
				continue;
			}

			dict.Add(element.GetIntAttr("NUMBERS", 0), new BetMinMax
			                  {
				MinBet     = element.GetDoubleAttr("MIN_AMOUNT", 0),
				MaxBet     = element.GetDoubleAttr("MAX_AMOUNT", 0),
			});
		}
		return dict;
	}
}
