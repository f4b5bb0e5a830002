/// <summary>
/// Holds one quest's state, rewards and display data. Computed properties derive its localized
/// description and a halo color from its numeric type, and UpdateProgress copies only the
/// changeable progress fields from a newer record.
/// </summary>
public class QuestInfo
{
    public ulong ID;
    public int Type;
    public int Icon;
    public string Name;
    public string JumpDestination;
    public int RequiredProgress;
    public int CurrentProgress;
    public int RewardChips;
    public int RewardGold;
    public int RewardTickets;
    public bool Done;

    public bool Claimed;

    /// <summary>
    /// True when RequiredProgress is above 99, such as 100 or 5000; 99 or less counts as a plain
    /// step count.
    /// </summary>
    public bool ProgressIsMoney { get { return RequiredProgress > MONEY_THRESOLD; } }
    public string Description
    {
        get
        {
            // Resolves Name through Language.Get. Only money quests treat the result as a format
            // string, filling {0} with RequiredProgress, for example 5000.
            string tmp = Language.Get(Name, true, Name);
            return ProgressIsMoney ? string.Format(tmp, RequiredProgress) : tmp;
        }
    }

    public UnityEngine.Color HaloColor
    {
        get
        {
            // Ranges are checked in order: below 8, 8–12, 13–19, 20–32, then above 32, and the
            // last range reuses the 13–19 color. Each channel is written as a 0–255 value divided
            // by 255.
            if (Type < 8)
                return new UnityEngine.Color(225.0f/255.0f,
                                             70.0f/255.0f,
                                             255.0f/255.0f,
                                             255.0f/255.0f);
            else if (Type < 13)
                return new UnityEngine.Color(225.0f/255.0f,
                                             21.0f/255.0f,
                                             0.0f/255.0f,
                                             255.0f/255.0f);
            else if (Type < 20)
                return new UnityEngine.Color(0.0f/255.0f,
                                             170.0f/255.0f,
                                             255.0f/255.0f,
                                             255.0f/255.0f);
            else if (Type <= 32)
                return new UnityEngine.Color(45.0f/255.0f,
                                             255.0f/255.0f,
                                             0.0f/255.0f,
                                             255.0f/255.0f);
            else
                return new UnityEngine.Color(0.0f/255.0f,
                                             170.0f/255.0f,
                                             255.0f/255.0f,
                                             255.0f/255.0f);

        }
    }

    const int MONEY_THRESOLD = 99;

    public override string ToString()
    {
        // Description is evaluated here, so logging a quest also performs a localization lookup.
        return string.Format("Quest #{0} type {1} ({2}) progress: {3}/{4} ({5}, {6}). Reward: {7} chips, {8} gold, {9} tickets ",
            ID, Type, Description, CurrentProgress, RequiredProgress, (Done ? "Done" : "Incomplete"), (Claimed ? "Claimed" : "Unclaimed"), RewardChips, RewardGold, RewardTickets);
    }

    /// <summary>
    /// ID is not compared, so passing any record overwrites progress, Done and Claimed. Type,
    /// rewards and name keep their old values.
    /// </summary>
    public void UpdateProgress(QuestInfo _newInfo)
    {
        CurrentProgress = _newInfo.CurrentProgress;
        Done = _newInfo.Done;
        Claimed = _newInfo.Claimed;
    }
}
