using System;
using System.Collections;

namespace Network.Packets {
    public class Login : LoginBase {
        public Login(string _Login, string _Password, Action<ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGIN -u{0} -p{1} -s1", UnityEngine.WWW.EscapeURL(_Login), UnityEngine.WWW.EscapeURL(_Password)), _Success, _Failed, _Cancelled, false) {
        }

        /// <summary>
        /// Holds only public fields, with no constructor or logic. Any field that its builder
        /// leaves unassigned keeps its default, such as null, 0 or false.
        /// </summary>
        public class ResponseArgs {
            public double Lottery;
            public double FBBonus;
            public PlayerInfo Player;
            public TableInfo[] Tables;
            public DeskType[] DeskTypes;
            public SitNGoTournamentDeskType[] SitnGoTournamentDeskType;
            public ShootoutTournamentDeskType[] ShootoutTournamentDeskType;
            public Hashtable RouletteCategories;
            public Hashtable BlackjackCategories;
            public ShopClass[] ShopGroups;
            public float SellCoeff;
            public string AuthToken;
            public string SocNetworkAvatar;
            public bool AccountCreated;
            public GameInfo[] Games;
            public int Value;
            public string ServerID;
            public bool EssentialUpdate;
            public string UpdatePath;
            public double MaxLotteryWin;
            public DailyBonusInfo DailyBonusInfo;
            public ABTest ABTest;
            public QuestInfo[] Quests;
            public bool HasFbRegBonus;
        }
    }
}
