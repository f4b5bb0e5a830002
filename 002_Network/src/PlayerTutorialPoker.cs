/*
 * A locally driven poker player for the tutorial, with no chat view. It keeps every seat value
 * (money, stake, seat index, dealer flag, state text, gift, last win, mute) in plain
 * auto-properties. Initialize fills these from the supplied player info and resets the round
 * values. Unitialize only raises the Leave flag.
 */
using System;
using UnityEngine;

public class PlayerTutorialPoker : PlayerPoker {
    //-----------------------------------------------------------------------------------

    private PokerPlayerInfo m_Info = null;

    //-----------------------------------------------------------------------------------

    public override GUIChatView ChatView {
        get { 
            // There is no chat for this player type, so callers reading ChatView must handle null.
            return null;
        }
    }

    //-----------------------------------------------------------------------------------

    public override PlayerType Type {
        get { return PlayerType.Tutorial; }
    }

    //-----------------------------------------------------------------------------------

    public override PlayerInfo Info {
        // Stays null until Initialize has run.
        get { return m_Info; }
    }
    
    //-----------------------------------------------------------------------------------

    public override double Money {
        get; set;
    }

    //-----------------------------------------------------------------------------------

    public override double LastWin {
        get; set;
    }

    //-----------------------------------------------------------------------------------

    public override int PlaceIndex {
        get; set;
    }

    //-----------------------------------------------------------------------------------
    
    public override bool Leave {
        get; set;
    }

    //-----------------------------------------------------------------------------------

    public override Property Gift {
        get; set;
    }

    //-----------------------------------------------------------------------------------

    public bool DisplayWin {
        get; set;
    }

    //-----------------------------------------------------------------------------------

    public override double Stake {
        get; set;
    }

    //-----------------------------------------------------------------------------------

    public override bool IsDealer {
        get; set;
    }
    
    //-----------------------------------------------------------------------------------

    public override string State {
        get; set;
    }

    //-----------------------------------------------------------------------------------

    public override bool Muted {
        get;
        set;
    }

    //-----------------------------------------------------------------------------------

    public override void Initialize (Table _Table, PlayerInfo _Info, bool _Created)
    {
        // A hard cast, so an info object that is not a PokerPlayerInfo throws here before any
        // property is set.
        m_Info = (PokerPlayerInfo)_Info;
        Leave = false;
        PlaceIndex = m_Info.Place;
        // Gift is read through the base PlayerInfo, while seat and money come from the cast
        // PokerPlayerInfo.
        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0;
        IsDealer = false;
        State = string.Empty;
        // The starting stack is the info's DAmount, so Money is independent of the info from here
        // on.
        Money = m_Info.DAmount;
    }

    //-----------------------------------------------------------------------------------

    public override void Unitialize()
    {
        // Only the flag changes; money, seat and the stored info are kept as they were.
        Leave = true;
    }

}
