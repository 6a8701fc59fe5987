/*
 * Holds a list of game-room records and turns a room into XML or into a URL-encoded key=value
 * string. GameRoom fills its fields from the static GameData and NetworkFunctions values, either
 * as a fresh room through Initialize or as a refresh of an existing room through
 * UpdateWithGameData. GameRoomTable fills a list with blank rooms and finds a room's list position
 * by its ID.
 */
using System.Collections.Generic;
using System.Net;

namespace LORDELIO
{
    public class GameRoomTable
    {
        public List<GameRoom> gameRoom = new List<GameRoom>();

        public GameRoomTable()
        {

        }
        public GameRoomTable(int numRooms)
        {
            Initialize(numRooms);
        }

        /// <summary>
        /// Replaces the list, so any rooms held before are dropped; each new room keeps default
        /// field values until its own Initialize is called.
        /// </summary>
        public void Initialize(int numRooms)
        {
            gameRoom = new List<GameRoom>(numRooms);
            for(int i = 0; i < numRooms; i++)
            {
                gameRoom.Add(new GameRoom());
            }
        }

        /// <summary>
        /// Linear scan that returns the list index of the first room whose roomID matches, not the
        /// room itself, or -1 when no room matches.
        /// </summary>
        public int GetRecordByRoomID(int _roomID)
        {
            for (int i = 0; i < gameRoom.Count; i++)
            {
                if (gameRoom[i].roomID == _roomID)
                {
                    return i;
                }
            }
            return -1;
        }

        public override string ToString()
        {
            return XmlFunctions.XmlSerialize(this, null, false);
        }
    }

    public class GameRoom
    {
        public int roomID;
        public string gameName;
        public string gameMode;
        public string gameTitle;
        public string gamePass;
        public int players;
        public string player_names;
        public int observers;
        public string observer_names;
        public string parameters;
        public string gameStarted;
        public int gameInProgress;

        public GameRoom()
        {
        }

        /// <summary>
        /// Sets up a new room with ID 0, a fixed password, the tagline as title, no observers and
        /// no game in progress.
        /// </summary>
        public void Initialize()
        {
            roomID = 0;
            gameName = NetworkFunctions.GameName;
            gameMode = GameData.GetGameMode();
            gameTitle = GameData.tagline;
            gamePass = "GC";
            players = GameData.numPlayers;
            player_names = GameData.GetPlayerNames();
            observers = 0;
            observer_names = "";
            parameters = "";
            gameStarted = System.DateTime.Now.ToString();
            gameInProgress = 0;
        }

        /// <summary>
        /// Refreshes from GameData but keeps roomID and gameInProgress; parameters carries the full
        /// saved game data as XML, then Base64.
        /// </summary>
        public void UpdateWithGameData()
        {
            gameName = NetworkFunctions.GameName;
            gameMode = GameData.GetGameMode();
            gameTitle = GameData.gameTitle;
            gamePass = GameData.gamePass;
            players = GameData.numPlayers;
            player_names = GameData.GetPlayerNames();
            observers = 0;
            observer_names = "";
            gameStarted = System.DateTime.Now.ToString();
            parameters = XmlFunctions.base64Encode(XmlFunctions.XmlSerialize(new GameDataSave(true), null, true));
        }

        /// <summary>
        /// Builds a query-string fragment that starts with '&amp;'; text fields are URL-encoded,
        /// integers go in as they are, and gameStarted is not included.
        /// </summary>
        public string ToPhpString()
        {

            return "&roomID=" + roomID + "&gameName=" + WebUtility.UrlEncode(gameName) + "&gameMode=" + WebUtility.UrlEncode(gameMode) + "&gameTitle=" + WebUtility.UrlEncode(gameTitle) + "&gamePass=" + WebUtility.UrlEncode(gamePass) + "&players=" + players + "&player_names=" + WebUtility.UrlEncode(player_names) + "&observers=" + observers + "&observer_names=" + WebUtility.UrlEncode(observer_names) + "&gameInProgress=" + gameInProgress + "&parameters=" + WebUtility.UrlEncode(parameters);

        }

        public override string ToString()
        {
            return XmlFunctions.XmlSerialize(this, null, false);
        }

    }
}
