/*
 * Enumerations shared across the game: awards and ribbons, controller and player slots, game mode,
 * status and type, network progress, player states and sounds, tutorial pages and venues. Several
 * carry explicit numbers that GameData arithmetic or range checks depend on.
 */
namespace LORDELIO
{
    public enum Award
    {
        FourLetterWord, FiveLetterWord, SixLetterWord, SevenLetterWord, PerfectTwirl, Perfect2XTwirl, Perfect3XTwirl, PerfectMultiTwirl,
        KnockEmOut, DoubleKnockOut, AllKnockedOut, RideAWave, RideTheWaves, RideEmAll, RiptideRider, WaveMaker, WaveWhirlwind, TsunamiMaker,
        WordlyWise, SpellingSensation, VocabularyCommander, BlueRibbonPro, RibbonCollector, RibbonMaster, RibbonDominator
    }
    /// <summary>
    /// None and Any sit below the 0-based controller slots One to Four.
    /// </summary>
    public enum Controller
    {
        None=-2,
        Any=-1,
        One=0,
        Two=1,
        Three=2,
        Four=3
    }
    public enum GameDataUpdate
    {
        Idle = -1,
        Player_Info_Changed,
        Ready_To_Load,
        Disconnect_From_Game = 5
    }
    /// <summary>
    /// Order matters: GameData.GetGameMode resets any mode declared after Simultaneous to
    /// Single_Shot in network games.
    /// </summary>
    public enum GameMode
    {
        Single_Shot,
        Simultaneous,
        Volley,
        Simultaneous_Volley,
        Battle
    }
    /// <summary>
    /// Runs from 1 to 15 in declaration order, then jumps to 20 for EndOfGame; no member has the
    /// value 0.
    /// </summary>
    public enum GameStatus
    {
        Loading = 1, Setup, NetworkSetup, PlayerSetup, PlayerOptions, Purchasing
    ,Playing,Pausing,BetweenRounds,BetweenRoundsTime,BetweenRoundsScore,BetweenRoundsTotal,
        BetweenRoundsUpgrade,BetweenRoundsNextRound,LoadingRound, EndOfGame = 20
    }
    /// <summary>
    /// GameData.GetGameType maps undefined negative values to Observe_Network and undefined larger
    /// values to Local.
    /// </summary>
    public enum GameType
    {
        Local, Host_Network, Join_Network,Observe_Network
    }
    public enum GuideScreen
    {

        None,ShowComposeMessage,ShowFriendRequest,ShowFriends,ShowGameInvite,ShowGamerCard,ShowMarketplace,ShowMessages,ShowParty,ShowPartySessions,
        ShowPlayerReview,ShowPlayers,ShowSignIn,Unknown
    }
    public enum MenuSounds
    {
        MenuAccept, MenuLeftRight, MenuReject,
        MenuUpDown, BeginRace, Finished,
        Ready, Start, Three, Two, One,Startup
    }
    public enum NetworkDownload
    {
         cancelled=-2,//if timedout, user closed out etc
        error = -1,//something bad happened
        idle,
        inProgress,
        complete,
        
    }
    /// <summary>
    /// Values rise in declaration order with gaps between them, from Idle at -1 to
    /// Closing_connection at 80.
    /// </summary>
    public enum NetworkStatus
    {
        Idle = -1,
        Getting_Username = 0,
        Connecting = 5,
        Parsing_GameRoom_Data = 10,
        Choose_Game_Room = 15,
        Assigning_Room_ID = 20,
        Setting_Host_options = 30,
        Entering_Player_Setup = 35,
        Setting_up_game = 40,
        Host_Setting_up_Level = 45,
        Starting_game = 50,
        Between_Levels = 55,
        Getting_Level_Info = 56,
        In_game = 60,
        End_of_game=70,
        Closing_connection=80
    }
    public enum PlayerAttribute
    {
        None,
        MaxSpeed,
        Turning,
        Accelerate,
        Endurance,
        Jump,
        Sprint,
        Throw
    }
    public enum PlayerSort
    {
        None, Name, Score, Funds, Destroyed, RaceTime, RaceScore, HumanScore
    }
    public enum PlayerSounds
    {
        JumpStart,JumpUp,JumpDown,
        almostFinished, almostFinishedRace, Finished,
        Ready, Start, BestLap, Booster, Endurance,
        Fall, Hit, pickupBooster, pickupCoin, pickupPrimary, pickupSecondary,
        Secondary, StartThrow, Throw, Throw2, CrowdBoo, CrowdCheer, CrowdClapCheer
    }
    /// <summary>
    /// Spaced by tens from Waiting_For_Host at 0 to Left_Game at 50, with Idle at -1.
    /// </summary>
    public enum PlayerStatus
    {
        Idle=-1,Waiting_For_Host=0,Waiting_For_Players=10, Ready=20, My_Turn=30,
        Dead=40,Left_Game=50
    }
    /// <summary>
    /// GameData.SetPlayerStatusByName switches players between AI and Multiplayer, and
    /// InitializePlayers makes slot 0 Host in network games.
    /// </summary>
    public enum PlayerType
    {
        Host, Local,  Multiplayer,  SignedInLocal, SignedInNetwork, AI, Observer
    }
    public enum PowerUpType
    { Boost = 1, Coin = 2, PrimaryAmmo = 3, SecondaryAmmo = 4,Random =5 }
    /// <summary>
    /// Numbered in reverse, from Champion at 1 to Highschool at 5. GameData.SetDifficulty wraps its
    /// arithmetic over 1–5, so these numbers must stay 1 to 5 with no gaps.
    /// </summary>
    public enum Ranking
    {
        Highschool=5, College=4, Amateur=3, Professional=2, Champion=1
    }
    public enum Ribbon
    {
        None, White, Red, Blue
    }
    public enum RibbonName
    {
        MostLetters, MostWords, LongestWord, BestWordScore, TotalWordLength, Knockouts, Twirls, Defense, Score
    }
    public enum TrackDirection
    {
        Normal = 1, Backward, Mirror, BackwardMirror, Inverted, InvertedBackward, InvertedMirror, InvertedBackwardMirror
    }
    public enum TrackEditorSelection
    {
        None, Point, Extended, Inner, Outer
    }
    /// <summary>
    /// Runs from 0 to 16 with no gaps, with None at -1.
    /// </summary>
    public enum TutorialPage
    {
        None = -1,
        Tutorial = 0,
        Player_HUD1=1,
        Player_HUD2 = 2,
        Player_HUD3 = 3,
        Player_HUD4 = 4,
        SpellingWords=5,
        SubmitWord = 6,
        WordWave = 7,
        PowerUps = 8,
        Jumping = 9,
        Awards1 = 10,
        Awards2 = 11,
        Awards3 = 12,
        Awards4 = 13,
        Awards5 = 14,
        RibbonScreen = 15,
        StatsScreen = 16
    }
    public enum Venue
    {
        Random, Matterhorn, Fiji, Cyprus, Denali
    }
}
