// Stand-in for UnityEngine.SocialPlatforms.TimeScope: the period a leaderboard covers. The tree only
// imports the namespace; this type keeps it defined.
namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        Today = 0,
        Week = 1,
        AllTime = 2
    }
}
