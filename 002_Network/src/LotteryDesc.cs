using System.Collections.Generic;

/// <summary>
/// A scratch lottery ticket as SEELOTTERYTICKET describes it: the multipliers and the prize
/// coefficients it shows, each flagged when it is the one that came up, and the seed that lays
/// them out.
/// </summary>
public class LotteryDesc
{
    public class Entry
    {
        public double Value;
        public bool Happened;
    }

    private readonly List<Entry> m_Multipliers = new List<Entry>();
    private readonly List<Entry> m_Coefficients = new List<Entry>();

    public string Seed { get; set; }

    public List<Entry> Multipliers
    {
        get { return m_Multipliers; }
    }

    public List<Entry> Coefficients
    {
        get { return m_Coefficients; }
    }

    public void AddMultiplier(double _Value, bool _Happened)
    {
        m_Multipliers.Add(new Entry() { Value = _Value, Happened = _Happened });
    }

    public void AddCoefficient(double _Value, bool _Happened)
    {
        m_Coefficients.Add(new Entry() { Value = _Value, Happened = _Happened });
    }
}
