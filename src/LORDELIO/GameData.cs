/*
 * Holds the game's shared state as public static fields: session settings, turn and round
 * counters, network flags and the player list. The lap, difficulty, player-count and round setters
 * step values through wrapping ranges and leave them unchanged in trial mode. InitializePlayers
 * rebuilds the player list for the current gameType, and the name and ID lookups then scan that
 * list. Initialize must run before SwapSortedPlayers, because it is the only place the sorted list
 * is created. GameDataSave copies a subset of the counters out of GameData and back, and can
 * flatten itself to a fixed-order CSV line. RoundMessage wraps a payload's type name and text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LORDELIO
{
    public class GameData
    {

        /// <summary>
        /// Vector3.One scaled by 99999, so every component is 99999.
        /// </summary>
        public static Vector3 Vector3Max = Vector3.One * 99999;

        #region Window/Model Properties/Constructors

        /// <summary>
        /// Read from the Guide on every access, not cached. While it is true, SetMinLaps,
        /// SetMaxLaps, SetDifficulty, ChangeNumPlayers and ChangeNumRounds leave their values
        /// unchanged.
        /// </summary>
        public static bool IsTrialMode
        {
            get
            {
                // Query the trial mode to determine the features to offer to the customer.
                return Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
            }
        }

        #endregion

        #region text strings

        public static string title = "Avatar Word Wave";
        public static string tagline = "Champions Spell Correctly";

        #endregion

        #region Avatar Information
        public static GameMenus GameMenu = new GameMenus();
        public static string CurrentMenu = "Main";
        public static PlayerIndex controllingPlayer = PlayerIndex.One;
        public static Matrix defaultAvatarProjection = Matrix.Identity;

        public static Matrix defaultAvatarView = Matrix.Identity;
        public static bool usingController = false;
        /// <summary>
        /// EndOfRound moves this to BetweenRounds or EndOfGame.
        /// </summary>
        public static GameStatus status = GameStatus.Loading;
        public static GameType gameType = GameType.Local;
        public static string gamePass = "WW3";
        public static GameDataUpdate gameDataUpdate = GameDataUpdate.Idle;
        public static Console console = new Console();
        #endregion
        #region Menu info - Volume Levels, Track, #Laps, Difficulty Level, Game Type, VenueName, Layout Info, Asset Menu Selections, Costume, Player Configuration
        public static int SoundVolume = 100;
        public static int MusicVolume = 100;
        public static int menuLineSize = 40;
        public static double StartTime=0;
        /// <summary>
        /// Index into Player of the local player, -1 until set. The Host_Network case of
        /// InitializePlayers sets it to 0, and UpdateMyPlayerFromPlayerID sets it to whichever slot
        /// matches.
        /// </summary>
        public static int myPlayer = -1;
        /// <summary>
        /// SetMinLaps and SetMaxLaps keep MaxLaps within 1–10 and MinLaps within 1 to MaxLaps.
        /// </summary>
        public static int MinLaps = 3;
        public static int MaxLaps = 3;
        /// <summary>
        /// Stored as a Ranking whose numbers run from 1 (Champion) to 5 (Highschool). SetDifficulty
        /// steps through them by adding to that number.
        /// </summary>
        public static Ranking Difficulty = Ranking.Highschool;

        public static GameMode gameMode = GameMode.Single_Shot;
        public static string gameTitle = "WW3";
        public static int gameInProgress = 0;
        public static int volley = 3;
        public static int simultaneous = 30;
        public static int terrainSize = 640*2;
        public static int curPlayerTurn = 0;
        public static int curTankTurn = 0;
        public static int curShot = 0;
        public static int numRounds = 3;
        /// <summary>
        /// Upper bound for ChangeNumRounds, which wraps numRounds between 1 and this value.
        /// </summary>
        public static int maxNumRounds = 16;
        /// <summary>
        /// ChangeNumPlayers steps this along 1, 2, 3, 4, 8, 12, and InitializePlayers also sets it.
        /// GetPlayerNames reads this many entries of Player.
        /// </summary>
        public static int numPlayers = 4;
        public static int curNumPlayers = 0;
        public static int minNumPlayers = 1;
        public static int maxNumPlayers = 12;
        public static int shotsPerTurn = 1;
        public static int curRound = 1;
        public static int curShotsTaken = 0;
        public static int non_AI_left = 0;
        public static int secondsPerRound = 30;

        public static bool receivedRoundStart = false;
        public static int receivedTerrainPackets=0;
        public static bool receivedInitialTerrain = false;
        public static bool receivedEndTurnInfo = false;
        public static bool processedEndTurnInfo = false;
        public static bool receivedEndRoundInfo = false;

        #endregion

        static PlayerSort _sortPlayers = PlayerSort.None;
        /// <summary>
        /// Backing list for Player. It is null until Initialize or InitializePlayers assigns it, so
        /// the lookups and ResetInfo need one of those calls first.
        /// </summary>
        private static List<Players> player=null;
        /// <summary>
        /// Created only by Initialize and read only by SwapSortedPlayers.
        /// </summary>
        private static List<Players> sortedPlayer=null;

        /// <summary>
        /// Moves MinLaps by move. A result below 1 wraps to 10, and then the MaxLaps cap applies.
        /// With MaxLaps 3, stepping down from 1 gives 0, then 10, then 3.
        /// </summary>
        public static void SetMinLaps(int move)
        {
            if (!IsTrialMode)
            {
                MinLaps += move;
                if (MinLaps < 1)
                    MinLaps = 10;
                if (MinLaps > MaxLaps)
                    MinLaps = MaxLaps;
            }
        }
        /// <summary>
        /// Cycles MaxLaps through 1–10: 10 plus 1 gives 11, which wraps to 1, and 1 minus 1 wraps
        /// to 10. MinLaps is then pulled down so it never exceeds the new maximum; after the 10→1
        /// wrap, a MinLaps of 3 becomes 1.
        /// </summary>
        public static void SetMaxLaps(int move)
        {
            if (!IsTrialMode)
            {
                MaxLaps += move;
                if (MaxLaps > 10)
                    MaxLaps = 1;
                if (MaxLaps < 1)
                    MaxLaps = 10;
                if (MinLaps > MaxLaps)
                    MinLaps = MaxLaps;
            }
        }
        /// <summary>
        /// Display name for Difficulty. Any value outside the five defined rankings falls back to
        /// "Amateur".
        /// </summary>
        public static string GetDifficulty
        {
            get
            {
                switch (Difficulty)
                {
                    case Ranking.Amateur:
                        return "Amateur";
                    case Ranking.Champion:
                        return "Champion";
                    case Ranking.College:
                        return "College";
                    case Ranking.Highschool:
                        return "Highschool";
                    case Ranking.Professional:
                        return "Professional";
                    default:
                        return "Amateur";
                }
            }
        }
        /// <summary>
        /// Adds move to the ranking's number and wraps within 1–5. Highschool (5) plus 1 gives 6,
        /// which wraps to 1 (Champion); Champion minus 1 gives 0, which wraps to 5 (Highschool).
        /// This relies on the Ranking numbers being exactly 1 to 5.
        /// </summary>
        public static void SetDifficulty(int move)
        {
            if (!IsTrialMode)
            {
                int level = (int)Difficulty + move;
                if (level > 5)
                    level = 1;
                if (level < 1)
                    level = 5;
                Difficulty = (Ranking)level;
            }
        }

        public static List<Players> Player
        {
            get { return GameData.player; }
            set { GameData.player = value; }
        }

        /// <summary>
        /// Replaces both lists with empty ones, discarding any existing players.
        /// </summary>
        public static void Initialize()
        {
            player = new List<Players>();
            sortedPlayer = new List<Players>();
        }

        /// <summary>
        /// Discards the current players and builds numberOfPlayers new ones for the current
        /// gameType. Each gets a color from GameColors, a playerID of 100 plus its 1-based
        /// position, and the current Difficulty. In each handled case, slot 0 is named "Player1"
        /// and the rest get names from RandomNames.GetFullNameUnique, which is passed the number of
        /// players added so far.
        /// </summary>
        public static void InitializePlayers(int numberOfPlayers)
        {

            //First remove any sounds attached to the avatars
            if (player != null)
            {
                // This runs before the list is cleared below, because after that the old avatars
                // can no longer be reached through player.
                for (int i = 0; i < player.Count; i++)
                    if (player[i].avatar != null)
                        player[i].avatar.MySounds.RemoveAll();
            }

            // Base for playerID: the 1-based player i gets 100 + i, so 101, 102 and so on.
            // GetPlayerByID, GetPlayerNumByID and UpdateMyPlayerFromPlayerID match against these
            // IDs.
            int ID=100;
            numPlayers = numberOfPlayers;
            switch (gameType)
            {
                case GameType.Local:
                    numPlayers = numberOfPlayers;
                    if (player != null)
                        player.Clear();
                    player =new List<Players>(numPlayers);
                    for (int i=1;i<=numPlayers;i++)
                        if (player.Count < i)  //only add it if it isn't already there
                        {
                            // Maps the 1-based i onto the 16 GameColors: i=1 gives 0 (Green), i=15
                            // gives 14, and i=16 gives -1, which the next line turns into 15
                            // (Plum). i=17 starts again at 0.
                            int numColor = (i % 16) - 1;
                            if (numColor < 0) numColor += 16;
                            Players curPlayer = new Players(GameColors[numColor]);
                            if (i == 1) curPlayer.Name = "Player1";
                            else curPlayer.Name = RandomNames.GetFullNameUnique(Player.Count);
                            // In a local game every slot after the first is set to AI. The first
                            // keeps whatever type the Players constructor gives it.
                            if (i != 1)
                                curPlayer.playerType = LORDELIO.PlayerType.AI;
                            curPlayer.playerID = ID + i;
                            curPlayer.ranking = Difficulty;
                            player.Add(curPlayer);                            
                        }
                    break;
                // Every slot starts as AI and is therefore marked Ready. After the loop, slot 0
                // becomes Host and myPlayer is set to 0, so the hosting side controls slot 0.
                case GameType.Host_Network:
                    numPlayers = numberOfPlayers;
                    if (player != null)
                        player.Clear();
                      player =new List<Players>(numPlayers);
                    for (int i = 1; i <= numPlayers; i++)
                        if (player.Count < i)  //only add it if it isn't already there
                        {
                            int numColor = (i % 16) - 1;
                            if (numColor < 0) numColor += 16;
                            Players curPlayer = new Players(GameColors[numColor]);

                            if (i == 1) curPlayer.Name = "Player1";
                            else curPlayer.Name = RandomNames.GetFullNameUnique(Player.Count);
                            curPlayer.playerType = LORDELIO.PlayerType.AI;
                            curPlayer.playerID = ID + i;
                            curPlayer.ranking = Difficulty;
                            if (curPlayer.playerType == PlayerType.AI)
                                curPlayer.status = PlayerStatus.Ready;
                            else
                                curPlayer.status = PlayerStatus.Waiting_For_Players;

                            player.Add(curPlayer);
                            
                        }
                    // Needs numberOfPlayers of at least 1, since slot 0 is indexed directly; the
                    // loop set it to AI and it is promoted here.
                    player[0].playerType = LORDELIO.PlayerType.Host;
                    GameData.myPlayer = 0;
                    break;
                // Like hosting, except every slot is Waiting_For_Players and myPlayer is left as
                // it was; UpdateMyPlayerFromPlayerID can set it once the local ID is known.
                case GameType.Join_Network:
                    numPlayers = numberOfPlayers;
                    if (player != null)
                        player.Clear();
                    player = new List<Players>(numPlayers);
                    for (int i = 1; i <= numPlayers; i++)
                        if (player.Count < i)  //only add it if it isn't already there
                        {
                            int numColor = (i % 16) - 1;
                            if (numColor < 0) numColor += 16;
                            Players curPlayer = new Players(GameColors[numColor]);
                            if (i == 1) curPlayer.Name = "Player1";
                            else curPlayer.Name = RandomNames.GetFullNameUnique(Player.Count);
                            curPlayer.playerType = LORDELIO.PlayerType.AI;
                            curPlayer.playerID = ID + i;
                            curPlayer.ranking = Difficulty;
                            curPlayer.status = PlayerStatus.Waiting_For_Players;
                            player.Add(curPlayer);
                            
                        }
                    player[0].playerType = LORDELIO.PlayerType.Host;                    
                    break;
                // Built the same way as the Join_Network case.
                case GameType.Observe_Network:
                    numPlayers = numberOfPlayers;
                    if (player != null)
                        player.Clear();
                    player = new List<Players>(numPlayers);
                    for (int i = 1; i <= numPlayers; i++)
                        if (player.Count < i)  //only add it if it isn't already there
                        {

                            int numColor = (i % 16) - 1;
                            if (numColor < 0) numColor += 16;
                            Players curPlayer = new Players(GameColors[numColor]);
                            if (i == 1) curPlayer.Name = "Player1";
                            else curPlayer.Name = RandomNames.GetFullNameUnique(Player.Count);
                            curPlayer.playerType = LORDELIO.PlayerType.AI;
                            curPlayer.playerID = ID + i;
                            curPlayer.ranking = Difficulty;
                            curPlayer.status = PlayerStatus.Waiting_For_Players;
                            player.Add(curPlayer);
                            
                        }
                    player[0].playerType = LORDELIO.PlayerType.Host;

                    break;
                // Reached only for a gameType outside the four defined values. The player list
                // then stays as it was, apart from the sounds removed above.
                default: //local
                    break;
            }

        }
        /// <summary>
        /// Joins the names of the first numPlayers players with commas and no spaces; three players
        /// give "Player1,&lt;name&gt;,&lt;name&gt;". Needs Player to hold at least numPlayers
        /// entries, and at least one.
        /// </summary>
        public static string GetPlayerNames()
        {
            string names = Player[0].Name;
            for (int i = 1; i < numPlayers; i++)
                names += "," + Player[i].Name;

            return names;
        }
        //tries to set the myPlayer and returns who it finds
        public static int UpdateMyPlayerFromPlayerID(string id)
        {
            // The result stays -1 when id is not a number, because the parse exception is
            // swallowed, or when no player has that ID; myPlayer is then unchanged. With the IDs
            // from InitializePlayers, "102" sets myPlayer to 1 and returns 1.
            int tempID=-1;
            try
            {
                tempID = int.Parse(id);
                for (int i = 0; i < Player.Count; i++)
                    if (Player[i].playerID == tempID)
                    {
                        GameData.myPlayer = i;                       
                        return i;
                    }
            }
            catch { }
            return -1;
        }
        /// <summary>
        /// Sets the status and also switches control type. An AI player marked Ready becomes
        /// Multiplayer, and a Multiplayer player marked Left_Game goes back to AI. Other types,
        /// such as Host, are not touched, and an unknown name does nothing.
        /// </summary>
        public static void SetPlayerStatusByName(string name, PlayerStatus _status)
        {
            Players curPlayer = GameData.GetPlayerByName(name);
            if (curPlayer != null)
            {
                curPlayer.status = _status;
                switch (_status)
                {
                    case PlayerStatus.Ready:
                        if (curPlayer.playerType == PlayerType.AI)
                            curPlayer.playerType = PlayerType.Multiplayer;
                        break;
                    case PlayerStatus.Left_Game:
                        if (curPlayer.playerType == PlayerType.Multiplayer)
                            curPlayer.playerType = PlayerType.AI;
                        break;

                }
            }
        }
        /// <summary>
        /// Finds the local entry by playerID and copies color, Funds, Name, playerType and ranking
        /// from the given object. The status comes from _status, not from the incoming player. The
        /// ID and any other fields are left alone, and no match means no change.
        /// </summary>
        public static void UpdatePlayerInfo( Players player, PlayerStatus _status)
        {
            //find the one to update and change the data for this one
            int i=GameData.GetPlayerNumByID(player.playerID);
            if (i > -1 && i < GameData.Player.Count)
            {
                GameData.Player[i].color = player.color;
                GameData.Player[i].Funds = player.Funds;
                GameData.Player[i].Name = player.Name;
                GameData.Player[i].playerType = player.playerType;
                GameData.Player[i].ranking = player.ranking;
                GameData.Player[i].status = _status;
                
            }
        }
        /// <summary>
        /// Linear scan that returns the first match. The == comparison is ordinal and
        /// case-sensitive, so with duplicate names the lower index wins.
        /// </summary>
        public static Players GetPlayerByName(string name)
        {
            for (int i = 0; i < GameData.Player.Count; i++)
                if (GameData.Player[i].Name == name)
                    return GameData.Player[i];
            return null;
        }
        public static Players GetPlayerByID(int id)
        {
            for (int i = 0; i < GameData.Player.Count; i++)
                if (GameData.Player[i].playerID == id)
                    return GameData.Player[i];
            return null;
        }
        /// <summary>
        /// Returns the list index rather than the object, or -1 when absent. UpdatePlayerInfo
        /// bounds-checks this value before indexing.
        /// </summary>
        public static int GetPlayerNumByID(int id)
        {
            for (int i = 0; i < GameData.Player.Count; i++)
                if (GameData.Player[i].playerID == id)
                    return i;
            return -1;
        }
        /// <summary>
        /// Exchanges the entries at p1 and p2 of sortedPlayer by removing both and reinserting
        /// them, lower index first so the higher index is still valid. With [A,B,C,D], p1=1 and
        /// p2=3: removing B and D leaves [A,C], inserting D at 1 gives [A,D,C], then B at 3 gives
        /// [A,D,C,B].
        /// </summary>
        public static void SwapSortedPlayers(int p1, int p2)
        {
            Players Player1 = sortedPlayer[p1];
            Players Player2 = sortedPlayer[p2];
            sortedPlayer.Remove(Player1);
            sortedPlayer.Remove(Player2);
            if (p1 > p2)
            {
                sortedPlayer.Insert(p2, Player1);
                sortedPlayer.Insert(p1, Player2);
            }
            else
            {
                sortedPlayer.Insert(p1, Player2);
                sortedPlayer.Insert(p2, Player1);
            }
        }
        /// <summary>
        /// Steps numPlayers along 1, 2, 3, 4, 8, 12 and returns the new value. Increasing from 12
        /// (maxNumPlayers) wraps to minNumPlayers, 1; decreasing from 1 wraps to 12. In trial mode
        /// the count is returned unchanged.
        /// </summary>
        public static int ChangeNumPlayers(bool increase)
        {
            if (!IsTrialMode)
            {
                if (increase)
                {
                    // A value off that ladder, such as 5, matches none of the branches and is
                    // returned unchanged in either direction.
                    if (numPlayers < maxNumPlayers)
                    {
                        if (numPlayers < 4)
                            numPlayers += 1;
                        else if (numPlayers == 4)
                            numPlayers = 8;
                        else if (numPlayers == 8)
                            numPlayers = 12;
                        else if (numPlayers == 12)
                            numPlayers =1;
                    }
                    else
                        numPlayers = minNumPlayers;
                    return numPlayers;
                }
                else
                {
                    if (numPlayers > minNumPlayers)
                    {
                        if (numPlayers==12) 
                            numPlayers = 8;
                        else if (numPlayers ==8)
                            numPlayers = 4;
                        else if (numPlayers <=4)
                            numPlayers--;
                    }
                    else
                        numPlayers = maxNumPlayers;
                    return numPlayers;
                }
            }
            return numPlayers;
        }
        /// <summary>
        /// First repairs an undefined gameType: negative values become Observe_Network and larger
        /// ones Local. It then calls GetGameMode so gameMode is normalised too, discarding that
        /// label, and returns a display label for the type.
        /// </summary>
        public static string GetGameType()
        {
            if (!Enum.IsDefined(typeof(GameType), gameType))
            {
                if (gameType < 0)
                    gameType = GameType.Observe_Network;
                else
                    gameType = GameType.Local;
            }
                
            GameData.GetGameMode();
            switch (gameType)
            {
                case GameType.Host_Network:
                    return "Host Network";
                case GameType.Join_Network:
                    return "Join Network";
                case GameType.Local:
                    return "Local";
                case GameType.Observe_Network:
                    return "Observe_Network";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Normalises gameMode before naming it. An undefined negative value becomes Battle in a
        /// local game and Simultaneous otherwise; an undefined larger value becomes Single_Shot. A
        /// defined mode after Simultaneous in a non-local game is reset to Single_Shot, so network
        /// games keep only Single_Shot or Simultaneous. Labels use spaces, such as "Simultaneous
        /// Volley".
        /// </summary>
        public static string GetGameMode()
        {
            if (!Enum.IsDefined(typeof(GameMode), gameMode))
            {
                if (gameMode < 0)
                {
                    if (gameType == GameType.Local)
                        gameMode = LORDELIO.GameMode.Battle;
                    else
                        gameMode = LORDELIO.GameMode.Simultaneous;
                }
                else
                    gameMode = GameMode.Single_Shot;
            }
            else if (gameType != GameType.Local && gameMode > GameMode.Simultaneous)
                gameMode = GameMode.Single_Shot;
            switch (gameMode)
            {
                case GameMode.Battle:
                    return "Battle";
                case GameMode.Simultaneous:
                    return "Simultaneous";
                case GameMode.Simultaneous_Volley:
                    return "Simultaneous Volley";
                case GameMode.Single_Shot:
                    return "Single Shot";
                case GameMode.Volley:
                    return "Volley";
                default:
                    return "";
            }            
        }
        /// <summary>
        /// Reverses the parameterless overload: spaces become underscores and the parse ignores
        /// case, so "Simultaneous Volley" yields GameMode.Simultaneous_Volley. An unknown name
        /// makes Enum.Parse throw, and null throws at Replace.
        /// </summary>
        public static GameMode GetGameMode(string gamemode)
        {
            return (GameMode)Enum.Parse(typeof(GameMode), gamemode.Replace(" ", "_"), true);

        }
        public static void UpdateUnitCurPos()
        {
            for (int i = 0; i < Player.Count; i++)
            {
            }
        }
        public static void UpdateGameDataFromRoundStart()
        {
        }
        /// <summary>
        /// Steps numRounds by one within 1 to maxNumRounds (16), wrapping 16 to 1 going up and 1 to
        /// 16 going down. In trial mode the value is returned unchanged.
        /// </summary>
        public static int ChangeNumRounds(bool increase)
        {
            if (!IsTrialMode)
            {
                if (increase)
                {
                    if (numRounds < maxNumRounds)
                    {
                        numRounds++;
                    }
                    else
                        numRounds = 1;
                    return numRounds;
                }
                else
                {
                    if (numRounds > 1)
                    {
                        numRounds--;
                    }
                    else
                        numRounds = maxNumRounds;
                    return numRounds;
                }
            }
            return numRounds;
        }
        public static int ChangeTerrainRandomness( bool increase)
        {
            return 1;
        }
        public static float ChangeTerrainFlatness(bool increase)
        {
            return 1;
        }
        public static int ChangeTerrainCliffs( bool increase)
        {
            return 1;
        }



        /// <summary>
        /// Clears the turn, tank, shot and start-time counters and advances curRound. Past
        /// numRounds it resets curRound to 1 and sets EndOfGame; otherwise it sets BetweenRounds.
        /// With numRounds 3, ending round 3 makes curRound 4, which ends the game. Both paths
        /// return the same screen type name, so only status tells them apart.
        /// </summary>
        public static string EndOfRound()
        {
            GameData.curPlayerTurn = 0;
            GameData.curTankTurn = 0;
            GameData.curShot = 0;
            GameData.StartTime = 0;
            
            GameData.curRound++;
            if (GameData.curRound > GameData.numRounds)
            {
                GameData.curRound = 1;
                GameData.status = GameStatus.EndOfGame;
                return "AvatarWordWave.Screens.gcStatisticsScreen";
            }
            else
            {
                GameData.status = GameStatus.BetweenRounds;
                return "AvatarWordWave.Screens.gcStatisticsScreen";
            }
        }
        public static void ResetInfo()
        {
            GameData.Player.Clear();
        }
        /// <summary>
        /// Sixteen colors indexed 0–15 by InitializePlayers, whose i % 16 arithmetic needs exactly
        /// sixteen entries.
        /// </summary>
        public static List<GCColor> GameColors = new List<GCColor>
        {
            new GCColor(Color.Green), new GCColor(Color.Red),new GCColor(Color.Blue),
            new GCColor(Color.Yellow),new GCColor(Color.Cyan),new GCColor(Color.Purple),new GCColor(Color.Gray),new GCColor(Color.HotPink),new GCColor(Color.Tan),
            new GCColor(Color.Orange),new GCColor(Color.Navy),new GCColor(Color.Olive),new GCColor(Color.Teal),new GCColor(Color.Maroon),new GCColor(Color.Lime)
            ,new GCColor(Color.Plum)
        };
    }

    /// <summary>
    /// Per-turn result data. ToString returns this object as serialized by
    /// XmlFunctions.XmlSerialize.
    /// </summary>
    public class EndTurnInfo
    {
        public bool endRound;
        public int shotNum;

        public List<string> OwnerName;
        public List<int> unitNum;
        public List<Vector3> position;
        public List<float> health;
        public List<int> score;
        public List<int> funds;
        public EndTurnInfo()
        {
        }
        public EndTurnInfo(bool _endRound)
        {
            endRound = _endRound;
        }
        public override string ToString()
        {
            return XmlFunctions.XmlSerialize(this, null, true);
        }
    }
    /// <summary>
    /// Snapshot of GameData's turn and round counters plus scoring and terrain settings, which have
    /// their own defaults. Only fifteen fields move between it and GameData. The terrain, score,
    /// FundsFactor and shotsLeftInRound fields are carried only by the CSV and XML forms.
    /// </summary>
    public class GameDataSave
    {
        public int gameInProgress;
        public int non_AI_left = 0;
        public int shotsLeftInRound = 0;

        //general
        public int curPlayerTurn = 0;
        public int curTankTurn = 0;
        public int curShot = 0;
        public int volley = 3;
        public int simultaneous = 30;
        public int terrainSize = 640;
        public float terrainFlatness = 100;
        public int terrainRandomness = 10;
        public int numRounds = 3;
        public int numPlayers = 8;
        public int curNumPlayers = 0;
        public int shotsPerTurn = 1;
        public int curRound = 1;
        public int curShotsTaken = 0;
        public int ScoreForKill = 1000;
        public int ScoreForDirectHit = 500;
        public int ScoreForWinningRound = 2500;
        public float ScoreForDamageFactor = 10.0f;
        public int FundsFactor = 10;
        public string gameMode = "";
        public string gameTitle = "";
        
        /// <summary>
        /// Leaves every field at its default; GetFromCSV fills one in through an object
        /// initializer.
        /// </summary>
        public GameDataSave()
        {
        }

        /// <summary>
        /// Copies the fifteen shared fields from GameData; the argument is not read, so false
        /// copies as well. gameMode is stored as the label from GetGameMode, which also normalises
        /// GameData.gameMode.
        /// </summary>
        public GameDataSave(bool pullFromGameData)
        {
            curNumPlayers = LORDELIO.GameData.curNumPlayers;
            curPlayerTurn = LORDELIO.GameData.curPlayerTurn;
            curRound = LORDELIO.GameData.curRound;
            curShot = LORDELIO.GameData.curShot;
            curShotsTaken = LORDELIO.GameData.curShotsTaken;
            curTankTurn = LORDELIO.GameData.curTankTurn;
            gameInProgress = LORDELIO.GameData.gameInProgress;
            gameMode = LORDELIO.GameData.GetGameMode();
            gameTitle = LORDELIO.GameData.gameTitle;
            non_AI_left = LORDELIO.GameData.non_AI_left;
            numPlayers = LORDELIO.GameData.numPlayers;
            numRounds = LORDELIO.GameData.numRounds;
            shotsPerTurn = LORDELIO.GameData.shotsPerTurn;
            simultaneous = LORDELIO.GameData.simultaneous;
            volley = LORDELIO.GameData.volley;

        }
        /// <summary>
        /// Writes the same fifteen fields back to GameData. The gameMode label is turned back into
        /// the enum through GetGameMode(string), which throws on an unknown label.
        /// </summary>
        public void UpdateGameDataFromSave()
        {
            LORDELIO.GameData.curNumPlayers = curNumPlayers;
            LORDELIO.GameData.curPlayerTurn = curPlayerTurn;
            LORDELIO.GameData.curRound = curRound;
            LORDELIO.GameData.curShot = curShot;
            LORDELIO.GameData.curShotsTaken=curShotsTaken;
            LORDELIO.GameData.curTankTurn = curTankTurn;
            LORDELIO.GameData.gameInProgress = gameInProgress;
            LORDELIO.GameData.gameMode = LORDELIO.GameData.GetGameMode(gameMode);
            LORDELIO.GameData.gameTitle = gameTitle;
            LORDELIO.GameData.non_AI_left = non_AI_left;
            LORDELIO.GameData.numPlayers = numPlayers;
            LORDELIO.GameData.numRounds = numRounds;
            LORDELIO.GameData.shotsPerTurn = shotsPerTurn;
            LORDELIO.GameData.simultaneous = simultaneous;
            LORDELIO.GameData.volley = volley;


        }
        /// <summary>
        /// Joins all 24 fields with commas in the fixed order that GetFromCSV reads by index.
        /// gameMode and gameTitle are written as they are, so a comma inside either would shift
        /// every later field.
        /// </summary>
        public string ToCSVString()
        {
            
            return curNumPlayers+","+curPlayerTurn+","+curRound+","+curShot+","+curShotsTaken+","+curTankTurn+","+
                FundsFactor+","+gameInProgress+","+gameMode+","+gameTitle+","+non_AI_left+","+numPlayers+","+
                numRounds+","+ScoreForDamageFactor+","+ScoreForDirectHit+","+ScoreForKill+","+ScoreForWinningRound+","+shotsLeftInRound+","+
                shotsPerTurn+","+simultaneous+","+terrainFlatness+","+terrainRandomness+","+terrainSize+","+volley;
        }
        /// <summary>
        /// Splits on commas and parses positions 0–23 in the order ToCSVString writes them. Fewer
        /// than 24 parts throws IndexOutOfRangeException, a non-numeric part throws
        /// FormatException, and parts after 23 are ignored.
        /// </summary>
        public static GameDataSave GetFromCSV(string csv)
        {
            string[] info=csv.Split(",".ToCharArray());
            return new GameDataSave()
            {
                curNumPlayers = int.Parse(info[0]),
        curPlayerTurn = int.Parse(info[1]),
        curRound = int.Parse(info[2]),
        curShot = int.Parse(info[3]),
        curShotsTaken = int.Parse(info[4]),
        curTankTurn = int.Parse(info[5]),
        FundsFactor= int.Parse(info[6]),
        gameInProgress = int.Parse(info[7]),
        gameMode= (info[8]),
        gameTitle= (info[9]),
        non_AI_left = int.Parse(info[10]),
        numPlayers = int.Parse(info[11]),
        numRounds = int.Parse(info[12]),
        ScoreForDamageFactor = float.Parse(info[13]),
        ScoreForDirectHit=int.Parse(info[14]),
        ScoreForKill = int.Parse(info[15]),
        ScoreForWinningRound  = int.Parse(info[16]),
        shotsLeftInRound = int.Parse(info[17]),
        shotsPerTurn = int.Parse(info[18]),
        simultaneous = int.Parse(info[19]),
        terrainFlatness =float.Parse(info[20]),
        terrainRandomness = int.Parse(info[21]),
        terrainSize = int.Parse(info[22]),
        volley = int.Parse(info[23]),
    };
        }
        public override string ToString()
        {
            return XmlFunctions.XmlSerialize(this, null, true);
        }
    }
    /// <summary>
    /// Carries one payload as a type name plus text. Either Initialize overload sets packet and
    /// totPackets to 1.
    /// </summary>
    public class RoundMessage
    {
        public int packet;
        public int totPackets;
        public string type;
        public string info;
        public RoundMessage()
        {
        }
        public RoundMessage(string _type, string _info)
        {
            Initialize(_type, _info);
        }
        public RoundMessage(object obj)
        {
            Initialize(obj);
        }
        /// <summary>
        /// Stores the runtime type's full name and the object's ToString text, with '(' replaced by
        /// '%' and ')' by '^'.
        /// </summary>
        public void Initialize(object obj)
        {
            type = obj.GetType().ToString();
            totPackets = 1;
            info = obj.ToString().Replace("(", "%").Replace(")", "^");
            packet = 1;
        }
        public void Initialize(string _type, string _info)
        {
            type = _type;
            totPackets = 1;
            info = _info;
            packet = 1;
        }
        public override string ToString()
        {
            return XmlFunctions.XmlSerialize(this, null, true);
        }
        /// <summary>
        /// Picks a target type from the type string, turns each '%' into '&lt;' and each '^' into
        /// '&gt;', and XML-deserializes the text. Any other type string does nothing.
        /// </summary>
        public void Process(int _seqID,string _sender,string _time)
        {
            switch (type)
            {
                case "GameDataSave":
                    
                    GameDataSave gameDataSave = (GameDataSave)XmlFunctions.XmlDeserialize(typeof(GameDataSave), new System.IO.StringReader(this.info.Replace("%", "<").Replace("^", ">")));
                    break;
                case "LORDELIO.Chat":
                    Chat chat=(Chat)XmlFunctions.XmlDeserialize(typeof(Chat), new System.IO.StringReader(this.info.Replace("%", "<").Replace("^", ">")));
                    
                    break;
            }
        }
    }
}
