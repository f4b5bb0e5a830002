/*
 * Holds the categories the server sent for roulette and blackjack (Hashtables whose values are
 * Category objects) and the poker desk types (an array). Its lookups map a buy-in or a player
 * balance to a category ID, and a category ID to a bets text. For roulette and blackjack the ID is
 * Category.ID; for poker it is the desk's index in PokerDeskTypes. Lookups that find nothing
 * return 0 or null, and Reset clears all three sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Группа категорий для рулетки, блекджека и покера (в зависимости от полученных с сервера)
/// </summary>
public class DeskCategoriesGroup
{
    /// <summary>
    /// A category needs a balance of five times its maximum buy-in. Example: MaxBuyin 200 requires
    /// 1000.
    /// </summary>
    private const int DESK_CATEGORY_BUYIN_MULTIPLIER = 5;

    /// <summary>
    /// Категории для на столах рулетки
    /// </summary>
    public Hashtable RouletteCategories { get; private set; }

    /// <summary>
    /// Категории для на столах блекджека
    /// </summary>
    public Hashtable BlackjackCategories { get; set; }

    /// <summary>
    /// Категории для поиска/создания столов покера
    /// </summary>
    public DeskType[] PokerDeskTypes { get; private set; }

    public DeskCategoriesGroup() { }

    public DeskCategoriesGroup(Hashtable _RouletteCategories, Hashtable _BlackjackCategoreis, DeskType[] _PokerDeskTypes)
    {
        RouletteCategories = _RouletteCategories;
        BlackjackCategories = _BlackjackCategoreis;
        PokerDeskTypes = _PokerDeskTypes;
    }

    public void Reset()
    {
        RouletteCategories = null;
        BlackjackCategories = null;
        PokerDeskTypes = null;
    }

    /// <summary>
    /// зная игру и бай-ин, находит id необходимой категории. так же используется в запросе поиска стола
    /// </summary>
    public int GetCategoryIDByBuyIn(GameID _GameID, Buyin _BuyIn)
    {
        if (_GameID == GameID.POKER)
        {
            // Poker desks must match both buy-in bounds. A miss returns 0, which is also the index
            // of the first desk.
            DeskType targetDesk = PokerDeskTypes.FirstOrDefault(r => r.Buyin.MaxBuyin == _BuyIn.MaxBuyin && r.Buyin.MinBuyin == _BuyIn.MinBuyin);

            if (targetDesk == null)
            {
                return 0;
            }

            return PokerDeskTypes.ToList().IndexOf(targetDesk);
        }
        else
        {
            // If several categories share the same buy-in, Hashtable enumeration order decides
            // which one is found.
            Category targetCategory = GetCategories(_GameID).Where(r => r.Buyin.MinBuyin == _BuyIn.MinBuyin && r.Buyin.MaxBuyin == _BuyIn.MaxBuyin).FirstOrDefault();

            if (targetCategory == null)
            {
                return 0;
            }
            return targetCategory.ID;
        }
    }

    /// <summary>
    /// зная игру и сумму, можно найти ID категории, бай-ин которой не больше введённой суммы
    /// </summary>
    public int GetMaxAvailableForAmount(GameID _GameID, double _Amount)
    {
        if (_GameID == GameID.POKER)
        {
            if (PokerDeskTypes == null)
            {
                return 0;
            }

            // Among affordable desks, the one with the highest required balance is kept, and the
            // strict comparison keeps the earlier one on ties. Example: amount 1200 and MaxBuyins
            // 100, 200 and 300 give balances 500, 1000 and 1500, so the 200 desk is chosen.
            List<DeskType> avalByAmount = PokerDeskTypes.Where(r => CountMinPlayerBalance(r.Buyin) <= _Amount).ToList();
            DeskType targetDesk = null;
            int pos = 0;
            for (int i = 0; i < avalByAmount.Count; i++)
            {
                if (targetDesk == null || CountMinPlayerBalance(targetDesk.Buyin) < CountMinPlayerBalance(avalByAmount[i].Buyin))
                {
                    targetDesk = avalByAmount[i];
                    pos = i;
                }
            }

            return pos;
        }
        else
        {
            List<Category> avalByAmount = GetCategories(_GameID).Where(r => CountMinPlayerBalance(r.Buyin) <= _Amount).ToList();
            Category targetCategory = null;
            foreach (var c in avalByAmount)
            {
                if (targetCategory == null || CountMinPlayerBalance(c.Buyin) > CountMinPlayerBalance(targetCategory.Buyin))
                {
                    targetCategory = c;
                }
            }

            // No affordable category, including an empty or unloaded table, gives 0.
            if (targetCategory == null)
            {
                return 0;
            }

            return targetCategory.ID;
        }
    }

    public string GetBetsStringByCategoryID(GameID _GameID, int _CategoryID)
    {
        if (_GameID == GameID.POKER)
        {
            // A null desk list or an index past its end gives null.
            if (PokerDeskTypes == null || _CategoryID >= PokerDeskTypes.Length)
            {
                return null;
            }

            return PokerDeskTypes[_CategoryID].BlindsToString();
        }
        else
        {
            Category category = GetCategories(_GameID).Where(r => r.ID == _CategoryID).FirstOrDefault();
            if (category == null)
            {
                return null;
            }

            // Roulette and blackjack categories are cast to their concrete types to build the bets
            // text. A stored value of another type would throw InvalidCastException.
            if (_GameID == GameID.ROULETTE)
            {
                var roulCategory = (RouletteCategory)category;
                return roulCategory.BetsString();
            }
            else if (_GameID == GameID.BLACKJACK)
            {
                var bje = (BlackjackCategory)category;
                return bje.BetsString();
            }
            else
            {

                Print.Log(string.Format("[GetBetsStringByCategoryID] Not Available category ID = {0}", _GameID));
                return string.Empty;
            }
        }
    }

    private double CountMinPlayerBalance(Buyin _BuyIn)
    {
        return _BuyIn.MaxBuyin * DESK_CATEGORY_BUYIN_MULTIPLIER;
    }

    private IEnumerable<Category> GetCategories(GameID _GameID, System.Func<Category, bool> _Selector = null)
    {
        // A null selector becomes one that accepts every category.
        _Selector = _Selector != null ? _Selector : new Func<Category, bool>(c => true);
        if (_GameID == GameID.ROULETTE)
        {
            if (RouletteCategories == null)
            {
                // A game whose Hashtable is not loaded yields an empty sequence, so callers see no
                // categories instead of an exception.
                return new List<Category>(); 
            }

            return RouletteCategories.Values.Cast<Category>().Where(r => _Selector(r));
        }
        else if (_GameID == GameID.BLACKJACK)
        {
            if (BlackjackCategories == null)
            {
                return new List<Category>();
            }

            return BlackjackCategories.Values.Cast<Category>().Where(r => _Selector(r));
        }
        {

            Print.Log(string.Format("[GetCategories] Not Available category ID = {0}", _GameID));
            return new List<Category>();
        }
    }
}
