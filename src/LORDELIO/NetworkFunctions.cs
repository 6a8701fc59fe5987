/*
 * Runs the client side of a turn-based network game over HTTP, driven by Activity, which must be
 * called once per frame. Activity is a state machine keyed on networkStatus: Idle, then getting a
 * username, then fetching the room list. A host gets a room ID and a joiner picks a room, then
 * both pass through player setup into the game states. Every request is a URL built from static
 * fields and handed to DownloadStringInBackground. Each state polls DownloadComplete and
 * DownloadResult for the outcome. In game, messages are applied strictly in seqID order, while
 * queued outgoing messages and fetches run on timers.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using System.IO;
using System.Net;

namespace LORDELIO
{
    public class NetworkFunctions
    {
        // Various network parameters
        public static MessageQue incomingMessages = new MessageQue();
        /// <summary>
        /// Holds decoded messages waiting for ParseMessage. ProcessMessages takes one from the
        /// front per Activity call and moves an out-of-order entry to the back.
        /// </summary>
        public static MessageQue messagesToProcess = new MessageQue();
        /// <summary>
        /// Outgoing message URLs queued by SendMessageEncoded. SendMessageInQue sends one each time
        /// the send timer expires.
        /// </summary>
        public static List<string> sendMessages = new List<string>();
        private static int NetworkSent = 0;
        private static int NetworkReceived = 0;
        /// <summary>
        /// Countdowns in seconds for the message poll (here) and the queued send (next line). The
        /// first expiries come after 2 and 0.5 seconds. Activity then restarts them at 2.5 and 1
        /// seconds, and ResetNetworkInfo restores the starting values.
        /// </summary>
        private static float timeToGet = 2f;
        private static float timeToSend = 0.5f;
        // Last message seqID received and parsed
        private static int lastMessage = 0;
        public static string curUserName = "";
        /// <summary>
        /// Taken from the first player name in a room record. Joiners accept host-only commands
        /// such as Start and Quit, and GameDataSave messages, only when the sender matches this
        /// name.
        /// </summary>
        public static string hostName = "";
        private static bool RequestMyPlayer = false;

        // The url that is used to open GameRoomTable or assign roomID.
        public static string DownloadAddress = "";
        // STATIC FIELDS //

        public static NetworkStatus networkStatus = NetworkStatus.Idle;
        /// <summary>
        /// Signals to the game which kind of change the network layer has just applied, for example
        /// Player_Info_Changed after a player list or seat update, or Disconnect_From_Game when the
        /// host refuses or quits.
        /// </summary>
        public static GameDataUpdate gameDataUpdate = GameDataUpdate.Idle;

        // Confidental stuff
        private static string GameHash = "YOUR_GAME_HASH";
        public static string GameName = "AngleOfAttack";
        private static string GameUrlBase = "http://games.wordwave.example/";

        // Tracks the state of a download. Should be idle unless an
        // asynchronous download was just completed and we need to process
        // its DownloadResult
        public static NetworkDownload DownloadComplete = NetworkDownload.idle;
        
        // used to store the serverRoomID when received
        private static int _ServerRoomID = -1;
        /// <summary>
        /// String form of _ServerRoomID. The grtRecord setter and ResetNetworkInfo keep the two in
        /// step.
        /// </summary>
        private static string ServerRoomID = "";
        public static int LastMessage
        {
            get { return lastMessage; }
        }

        // Stores the parse results of GameRoomObject.
        public static GameRoomTable gameRoomTable;

        // Returns the roomID of the room that the host just created
        public static string GetServerRoomID
        {
            get { return ServerRoomID; }
        }
        // Gets or sets PLAYER CURRENTLY IN FOCUS while setting up for a game
        // Generally, this should be the index of the currently highlighted
        // game to start for the local player. Exception for "Host" case where 
        // it should be the index of the game that was just created.
        private static int _grtRecord = -1;
        /// <summary>
        /// The setter also copies that record's roomID into both server room ID fields.
        /// gameRoomTable must therefore be loaded and the value must index an existing entry.
        /// ResetNetworkInfo writes the backing field directly so that no lookup is made with -1.
        /// </summary>
        public static int grtRecord
        {
            get { return _grtRecord; }
            set
            {
                _grtRecord = value;
                _ServerRoomID = gameRoomTable.gameRoom[_grtRecord].roomID;
                ServerRoomID = _ServerRoomID.ToString();
            }
        }

        // Stores the download result as a string.
        public static string DownloadResult = "";

        public NetworkFunctions()
        {
        }


        /// <summary>
        /// Copies mode, title and player count from one room record into GameData. The record's
        /// parameters are stored base64-encoded with parentheses in place of angle brackets. For
        /// example, a decoded "xx(GameDataSave)" becomes "&lt;GameDataSave&gt;" once the characters
        /// before the first '&lt;' are cut. That text is then deserialized and applied. If no
        /// '&lt;' is present, IndexOf gives -1 and Substring throws.
        /// </summary>
        public static void UpdateGameDataFromGameRoom(int record)
        {
            // Updates gameData to match gamemode, info, player settings from gameRoom
            GameData.gameMode = GameData.GetGameMode(gameRoomTable.gameRoom[record].gameMode);
            GameData.gameTitle = gameRoomTable.gameRoom[record].gameTitle;
            GameData.numPlayers = gameRoomTable.gameRoom[record].players;
            // Convert the parameters string from base64 "<GameDataSave>". Remove level data.
            string newXmlString = XmlFunctions.base64Decode(gameRoomTable.gameRoom[record].parameters).Replace("(", "<").Replace(")", ">");
            // Note: Could leave level data with some changes and read directly to levelData on client.
            // Remove all character up to leading "<".
            newXmlString = newXmlString.Substring(newXmlString.IndexOf("<"));
            // Parse the xml string to get data.
            GameDataSave data = (GameDataSave)XmlFunctions.XmlDeserialize(typeof(GameDataSave), new StringReader(newXmlString));
            // Update game data
            data.UpdateGameDataFromSave();
        }
        /// <summary>
        /// Fuller version used by ParseRoomID when joining. Besides the fields the public overload
        /// copies, it also takes the password and the in-progress value, rebuilds the player list,
        /// names the players, flags the change and records the host.
        /// </summary>
        private static void UpdateGameDataFromGameRoom(GameRoom gr)
        {
            // Updates gameData to match gamemode, info, player settings from gameRoom
            GameData.gameMode = GameData.GetGameMode(gr.gameMode);
            GameData.gamePass = gr.gamePass;
            GameData.gameInProgress = gr.gameInProgress;
            GameData.gameTitle = gr.gameTitle;
            GameData.numPlayers = gr.players;
            GameData.InitializePlayers(GameData.numPlayers);
            // player_names is a comma-separated list. With "ann,bob" and three players, slots 0
            // and 1 are named and slot 2 keeps the name InitializePlayers gave it.
            string[] pnames = gr.player_names.Split(",".ToCharArray());
            for (int i = 0; i < GameData.numPlayers; i++)
            {
                if (i < pnames.Length && pnames[i] != null)
                    GameData.Player[i].Name = pnames[i];
            }

            // Set before the parameters are parsed. If that parse throws, the player-info change
            // has already been flagged.
            gameDataUpdate = GameDataUpdate.Player_Info_Changed;
            // Convert the parameters string from base64 "<GameDataSave>". Remove level data.
            string newXmlString = XmlFunctions.base64Decode(gr.parameters).Replace("(", "<").Replace(")", ">");
            // Note: Could leave level data with some changes and read directly to levelData on client.
            // Remove all character up to leading "<".
            newXmlString = newXmlString.Substring(newXmlString.IndexOf("<"));
            // Parse the xml string to get data.
            GameDataSave data = (GameDataSave)XmlFunctions.XmlDeserialize(typeof(GameDataSave), new StringReader(newXmlString));
            // Update game data
            data.UpdateGameDataFromSave();
            //host in first player in list
            hostName = GameData.Player[0].Name;
        }

        public static string GetNetworkStatus()
        {
            if (!Enum.IsDefined(typeof(NetworkStatus), networkStatus))
            { networkStatus = NetworkStatus.Idle; }
            return "";
        }

        /// <summary>
        /// Builds a gameroom.php request carrying the action, game type, URL-encoded user and
        /// current server room ID. The gamemode argument is not put in the URL. networkStatus is
        /// set to the passed status whether or not a request goes out.
        /// </summary>
        public static void GetInfo(string action, string gametype, string gamemode, NetworkStatus _networkStatus)
        {
            string url = GameUrlBase + "gameroom.php?";
            url += "gameName=" + GameName + "&action=" + action + "&gameType=" + gametype;
            url += "&user=" + WebUtility.UrlEncode(curUserName) + "&roomID=" + _ServerRoomID;
            networkStatus = _networkStatus;
            // Any action containing "leaveRoomID" only changes networkStatus here, and no URL is
            // passed on.
            if (!action.Contains("leaveRoomID"))
                DownloadStringInBackground(url);
        }
        public static string SetInfo()
        {
            gameRoomTable = new GameRoomTable(2);

            return gameRoomTable.ToString();
        }
        /// <summary>
        /// Writes the current GameData into the record at grtRecord and marks its in-progress
        /// value. It then sends an UpdateRoom request with the record's own PHP query fields
        /// appended. grtRecord must already point at the host's room.
        /// </summary>
        public static void UpdateGameRoom(int inProgress, bool newGame)
        {
            // Build record string from GameData
            gameRoomTable.gameRoom[grtRecord].UpdateWithGameData();
            gameRoomTable.gameRoom[grtRecord].gameInProgress = inProgress;

            string url = GameUrlBase + "gameroom.php?";
            url += "&action=UpdateRoom&gameType=" + GameData.GetGameType();
            // newGame is sent as 1 or 0. Activity passes true when the host enters player setup.
            if (newGame)
                url += "&newGame=1";
            else
                url += "&newGame=0";
            url += "&user=" + WebUtility.UrlEncode(curUserName) + gameRoomTable.gameRoom[grtRecord].ToPhpString();
            DownloadStringInBackground(url);
        }
        public static void JoinGameRoom(int record)
        {
            string url = GameUrlBase + "gameroom.php?";
            url += "&action=joinRoomID&gameType=" + GameData.GetGameType();
            url += "&user=" + WebUtility.UrlEncode(curUserName) + "&roomID=" + gameRoomTable.gameRoom[grtRecord].roomID;
            url += "&gamePass=" + WebUtility.UrlEncode(GameData.gamePass);
            DownloadStringInBackground(url);
        }
        public static void GetUserName()
        {
            string url = GameUrlBase + "getLogin.php?app=FSB";
            DownloadStringInBackground(url);
        }

        /// <summary>
        /// Appends randomChar random capitals to the prefix. For example, ("gc", 7) gives nine
        /// characters such as "gcQWERTYU". This is the fallback name when the login request fails
        /// or is cancelled.
        /// </summary>
        public static string GetRandomUsername(string startWith, int randomChar)
        {
            // append more character to username
            string username = startWith;
            for (int i = 0; i < randomChar; i++)
            {
                username += GetRandomUpperCaseCharacter();
            }
            return username;
        }

        public static char GetRandomLowerCaseCharacter()
        {
            // Random.Next(26) yields 0 to 25, so the result always lies between 'a' and 'z'. The
            // upper-case version lies between 'A' and 'Z'.
            return (char)('a' + FlatRedBallServices.Random.Next(26));
        }

        public static char GetRandomUpperCaseCharacter()
        {
            return (char)('A' + FlatRedBallServices.Random.Next(26));
        }
        /// <summary>
        /// Sets RequestMyPlayer before sending so that Activity does not resend this request on
        /// later frames while myPlayer is still -1. The host answers in SendJoinerPlayerNumber.
        /// </summary>
        public static void RequestMyPlayerNumber()
        {
            RequestMyPlayer = true;
            JoinRequest message = new JoinRequest(curUserName, GameData.gamePass, "MyPlayer");
            SendMessage(XmlFunctions.base64Encode(XmlFunctions.XmlSerialize(message, null, true)));
        }
        /// <summary>
        /// Host side of a "MyPlayer" request. It reuses a player already carrying the sender's
        /// name, or else takes the first AI slot and turns it into a Multiplayer player. When a
        /// slot is found, the full Players record goes out first. A JoinRequest follows, addressed
        /// to the sender, with the player ID or "None".
        /// </summary>
        public static void SendJoinerPlayerNumber(JoinRequest joinrequest)
        {
            Players pl = GameData.GetPlayerByName(joinrequest.sender);
            if (pl == null)
            {
                // The loop stops at the first AI slot. With no AI slot left, pl stays null and the
                // reply is "None", which the joiner treats as Disconnect_From_Game.
                for (int i = 0; i < GameData.Player.Count; i++)
                {

                    if (GameData.Player[i].playerType == PlayerType.AI)
                    {
                        GameData.Player[i].playerType = PlayerType.Multiplayer;
                        GameData.Player[i].Name = joinrequest.sender;
                        pl = GameData.Player[i];
                        break;
                    }
                }
            }
            string mynum = "None";
            if (pl != null)
            {
                mynum = pl.playerID.ToString();
                SendMessage(XmlFunctions.base64Encode(XmlFunctions.XmlSerialize(pl, null, true)));
            }
            JoinRequest message = new JoinRequest(joinrequest.sender, GameData.gamePass, mynum);
            SendMessage(XmlFunctions.base64Encode(XmlFunctions.XmlSerialize(message, null, true)));
            // Flag player status change.
            gameDataUpdate = GameDataUpdate.Player_Info_Changed;
        }


        /// <summary>
        /// A host resets everything, and ResetNetworkInfo(true) itself broadcasts the host's Quit
        /// and leaves the room. A joiner only posts a Quit JoinRequest. Other game types do
        /// nothing.
        /// </summary>
        public static void SendQuitMessage()
        {
            switch (GameData.gameType)
            {
                case GameType.Host_Network:
                    ResetNetworkInfo(true); 
                    GameData.ResetInfo();
                    break;
                case GameType.Join_Network:
                    JoinRequest message = new JoinRequest(curUserName, GameData.gamePass, "Quit");
                    SendMessage(XmlFunctions.base64Encode(XmlFunctions.XmlSerialize(message, null, true)));
                    break;
            }
        }
        /// <summary>
        /// Wraps the payload in a MessageRecord under curUserName and posts it to sendMessage.php
        /// for the current room at once. It builds the same URL as GetSendMessageString.
        /// </summary>
        public static void SendMessage(string message)
        {
            MessageRecord record = new MessageRecord(curUserName,message);
            string url = GameUrlBase + "sendMessage.php?";
            url += "&roomID=" + _ServerRoomID;
            url += record.ToPhpString();
            DownloadStringInBackground(url);
        }
        /// <summary>
        /// Returns the send URL without issuing it, so that it can be queued in sendMessages and
        /// sent later.
        /// </summary>
        public static string GetSendMessageString(string message)
        {
            MessageRecord record = new MessageRecord(curUserName, message);
            string url = GameUrlBase + "sendMessage.php?";
            url += "&roomID=" + _ServerRoomID;
            url += record.ToPhpString();
            return url;
        }
        public static void SendMessageEncoded(object obj)
        {
            string message = GetSendMessageString(XmlFunctions.base64Encode(XmlFunctions.XmlSerialize(obj, null, true)));
            sendMessages.Add(message);
        }
        /// <summary>
        /// Serializes, base64-encodes and wraps obj like the one-argument overload. SendNow true
        /// issues the request immediately and skips the queue. ResetNetworkInfo uses this path so
        /// that the Quit goes out before the queue is cleared.
        /// </summary>
        public static void SendMessageEncoded(object obj,bool SendNow)
        {
            string message = GetSendMessageString(XmlFunctions.base64Encode(XmlFunctions.XmlSerialize(obj, null, true)));
            if (!SendNow)
            {
                sendMessages.Add(message);
            }
            else
            {
                DownloadStringInBackground(message);
            }
        }
        /// <summary>
        /// Sends and removes only the oldest queued URL, keeping them in FIFO order. Returns false
        /// when there is nothing to send.
        /// </summary>
        public static bool SendMessageInQue()
        {
            if (sendMessages != null)
            {
                if (sendMessages.Count > 0)
                {
                    DownloadStringInBackground(sendMessages[0]);
                    sendMessages.RemoveAt(0);
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Polls the room's messages from the sequence position passed in, which Activity takes
        /// from lastMessage.
        /// </summary>
        public static void GetMessage(int last_message)
        {

            string url = GameUrlBase + "getMessage.php?";
            url += "&roomID=" + _ServerRoomID + "&last=" + last_message;
            DownloadStringInBackground(url);
        }

        public static void DownloadStringInBackground(string address)
        {
            
        }
        /// <summary>
        /// Replaces gameRoomTable with the parsed list and leaves its text form in DownloadResult.
        /// </summary>
        public static void ParseGameRoomTable(string grtXml)
        {
            StringReader reader = new StringReader(grtXml);
            gameRoomTable = (GameRoomTable)XmlFunctions.XmlDeserialize(typeof(GameRoomTable), reader);
            DownloadResult = gameRoomTable.ToString();
        }
        /// <summary>
        /// Locates the returned room in the existing gameRoomTable by roomID. Assigning grtRecord
        /// also sets the server room ID used by every later request. A host passes false and keeps
        /// its own record. A joiner passes true to replace the record and load GameData from it.
        /// </summary>
        public static void ParseRoomID(string response, bool updateRoomInfo)
        {
            StringReader reader = new StringReader(response);
            GameRoom gr = (GameRoom)XmlFunctions.XmlDeserialize(typeof(GameRoom), reader);

            //Match roomdID return to the grtRecord
            grtRecord = gameRoomTable.GetRecordByRoomID(gr.roomID);

            // Captured from the stored record before any replacement, so with updateRoomInfo true
            // it reflects the previous contents.
            DownloadResult = gameRoomTable.gameRoom[grtRecord].ToPhpString();
            if (updateRoomInfo)
            {
                gameRoomTable.gameRoom[grtRecord] = gr;
                UpdateGameDataFromGameRoom(gr);
            }
        }
        /// <summary>
        /// Replaces incomingMessages with the parsed batch, decodes each payload the same way as
        /// room parameters, and appends it to messagesToProcess. Each decoded payload is also
        /// echoed to the game console.
        /// </summary>
        private static void ParseGetMessages(string xml)
        {
            StringReader reader = new StringReader(xml);
            incomingMessages = (MessageQue)XmlFunctions.XmlDeserialize(typeof(MessageQue), reader);
            // Stores incoming messages in messagesToProcess for parsing in Activity().
            for (int i = 0; i < incomingMessages.messages.Count; i++)
            {
                // Base64 decode, then parentheses are turned back into angle brackets. This
                // reverses the transport encoding and yields XML.
                incomingMessages.messages[i].message = XmlFunctions.base64Decode(incomingMessages.messages[i].message).Replace("(", "<").Replace(")", ">");
                // Remove all character up to leading "<".
                incomingMessages.messages[i].message = incomingMessages.messages[i].message.Substring(incomingMessages.messages[i].message.IndexOf("<"));
                messagesToProcess.messages.Add(incomingMessages.messages[i]);
                GameData.console.AddMessage("Decoded base64:\n" + incomingMessages.messages[i].message);
            }

        }
        /// <summary>
        /// Handles at most one queued message per call. A message that cannot be applied yet,
        /// because its predecessor has not arrived, is rotated to the back so that others can be
        /// tried.
        /// </summary>
        private static bool ProcessMessages()
        {
            if (messagesToProcess.messages.Count > 0)
            {
                if (ParseMessage(messagesToProcess.messages[0]))
                    messagesToProcess.messages.RemoveAt(0);
                else
                {
                    // Add before RemoveAt: the same record goes to the end, then its front slot is
                    // dropped, so the queue length stays the same.
                    messagesToProcess.messages.Add(messagesToProcess.messages[0]);
                    messagesToProcess.messages.RemoveAt(0);
                }
                // Process messages in order, don't return "true" unless list is empty.
                // Return true if there are any messages in que...will limit re-request messages and let us parse.
                // Once all messages are processed, we should request any incoming messages.
                return true;
            }
            return false;
        }
        // Parse a message that was read by GetMessages.
        private static bool ParseMessage(MessageRecord mRecord)
        {
            // Messages must be applied in exact seqID order. With lastMessage 4, a record with
            // seqID 3 is dropped as already handled, seqID 7 is held back, and seqID 5 is applied
            // and makes lastMessage 5.
            if (mRecord.seqID < lastMessage + 1)
            {
                //MISSED MESSAGE, BUt PROCESSED SO MOVE ON
                return true;
            }
            else if (mRecord.seqID > lastMessage + 1)
            {
                // Store incoming message while waiting for another message to be parsed first...
                return false;
            }
            else
            {
                // Advanced before the sender check, so the sequence also moves past this client's
                // own messages, which are otherwise skipped.
                lastMessage = mRecord.seqID;
                if (mRecord.sender != curUserName)//To make sure you don't process your own messages
                {
                    // Message types are told apart by a substring test on the XML, not by parsing
                    // first. The branches are checked in order, and only the first match is
                    // handled.
                    if (mRecord.message.Contains("<JoinRequest"))
                    {
                        JoinRequest newMessage = (JoinRequest)XmlFunctions.XmlDeserialize(typeof(JoinRequest), new StringReader(mRecord.message));
                        switch (GameData.gameType)
                        {
                            case GameType.Host_Network:
                                if (newMessage.action.Contains("MyPlayer"))
                                {
                                    SendJoinerPlayerNumber(newMessage);
                                    // gameInProgress above 2 is also used as a message sequence
                                    // position. Here it means play has already started, so the
                                    // joiner is marked Ready at once and a reload may be
                                    // triggered.
                                    if (GameData.gameInProgress > 2)
                                    {
                                        GameData.SetPlayerStatusByName(newMessage.sender, PlayerStatus.Ready);
                                        if (networkStatus == NetworkStatus.In_game ||
                                            networkStatus == NetworkStatus.Getting_Level_Info)
                                            gameDataUpdate = GameDataUpdate.Ready_To_Load;
                                    }
                                    else
                                        GameData.SetPlayerStatusByName(newMessage.sender, PlayerStatus.Waiting_For_Players);
                                }
                                else if (newMessage.action.Contains("Ready"))
                                {
                                    GameData.SetPlayerStatusByName(newMessage.sender, PlayerStatus.Ready);
                                }
                                else if (newMessage.action.Contains("Quit"))
                                {
                                    GameData.SetPlayerStatusByName(mRecord.sender, PlayerStatus.Left_Game);
                                }
                                break;

                            case GameType.Join_Network:
                            case GameType.Observe_Network:
                                // Important messages from specific sender.
                                if (newMessage.sender == curUserName && mRecord.sender == hostName)
                                {
                                    // A reply addressed to this client from the host. "None" means
                                    // no seat was free. Anything else is the player ID, which sets
                                    // myPlayer and takes that slot.
                                    if (newMessage.action == "None")
                                    {
                                        gameDataUpdate = GameDataUpdate.Disconnect_From_Game;
                                    }
                                    else
                                    {
                                        // Update myPlayer
                                        int i = GameData.UpdateMyPlayerFromPlayerID(newMessage.action);
                                        if (i > -1 && i < GameData.Player.Count)
                                        {
                                            GameData.Player[i].Name = curUserName;
                                            GameData.Player[i].playerType = PlayerType.Multiplayer;
                                            gameDataUpdate = GameDataUpdate.Player_Info_Changed;
                                        }

                                    }
                                }
                                // A Ready from any sender is applied before the host-only checks.
                                // As a result, a message from the host containing "Ready" never
                                // reaches the Start or Quit tests.
                                if (newMessage.action.Contains("Ready"))
                                {
                                    GameData.SetPlayerStatusByName(newMessage.sender, PlayerStatus.Ready);
                                }
                                else if (newMessage.sender == hostName && mRecord.sender == hostName)
                                {
                                    // Start from the host moves this client into
                                    // Host_Setting_up_Level, where later Players messages mark
                                    // players Ready and GameDataSave can lead on to Starting_game.
                                    if (newMessage.action.Contains("Start"))
                                    {
                                        networkStatus = NetworkStatus.Host_Setting_up_Level;
                                        gameDataUpdate = GameDataUpdate.Player_Info_Changed;
                                    }
                                    else if (newMessage.action.Contains("Quit"))
                                    {
                                        gameDataUpdate = GameDataUpdate.Disconnect_From_Game;
                                    }
                                }
                                else if (newMessage.action.Contains("Quit"))
                                {
                                    // A Quit from a non-host player only marks that player as
                                    // having left.
                                    GameData.SetPlayerStatusByName(mRecord.sender, PlayerStatus.Left_Game);
                                }


                                break;
                            default: // Should be for host/single player only cases
                                break;
                        }
                    }
                    else if (mRecord.message.Contains("<Players"))
                    {

                        // Player records arriving while the host sets up the level mean the player
                        // is ready. Otherwise they are still waiting for players.
                        PlayerStatus newStatus = PlayerStatus.Waiting_For_Players;
                        if (networkStatus == NetworkStatus.Host_Setting_up_Level)
                            newStatus = PlayerStatus.Ready;
                        Players messageReceived = (Players)XmlFunctions.XmlDeserialize(typeof(Players), new StringReader(mRecord.message));
                        GameData.UpdatePlayerInfo(messageReceived, newStatus);
                        gameDataUpdate = GameDataUpdate.Player_Info_Changed;
                    }
                    else if (mRecord.message.Contains("<GameDataSave"))
                    {
                        // Update game data with message
                        if (GameData.gameType != GameType.Host_Network
                            && mRecord.sender == hostName) // Ignore own message
                        {
                            // Only non-host clients apply the host's GameDataSave.
                            GameDataSave data = (GameDataSave)XmlFunctions.XmlDeserialize(typeof(GameDataSave), new StringReader(mRecord.message));
                            GameData.receivedRoundStart = true;
                            data.UpdateGameDataFromSave();
                            // Starting_game is reached only when this round-start save and the
                            // initial terrain have both been received during
                            // Host_Setting_up_Level.
                            if (networkStatus == NetworkStatus.Host_Setting_up_Level
                                && GameData.receivedInitialTerrain
                                && GameData.receivedRoundStart)
                            {
                                networkStatus = NetworkStatus.Starting_game;
                            }
                        }
                    }
                    else if (mRecord.message.Contains("<RoundMessage"))
                    {
                        // Round, refresh and chat messages are ignored outside In_game and
                        // Getting_Level_Info, although the sequence has already advanced past
                        // them.
                        if (networkStatus == NetworkStatus.In_game || networkStatus == NetworkStatus.Getting_Level_Info)
                        {
                            if (mRecord.sender != curUserName)
                            {
                                RoundMessage newMessage = (RoundMessage)XmlFunctions.XmlDeserialize(typeof(RoundMessage), new StringReader(mRecord.message));
                                newMessage.Process(mRecord.seqID, mRecord.sender, mRecord.time);
                            }
                        }
                    }
                    else if (mRecord.message.Contains("SERVER REFRESH"))
                    {
                        // "SERVER REFRESH" is plain text, not XML, and asks the game to reload.
                        if (networkStatus == NetworkStatus.In_game || networkStatus == NetworkStatus.Getting_Level_Info)
                        {
                            gameDataUpdate = GameDataUpdate.Ready_To_Load;
                        }
                    }
                    else if (mRecord.message.Contains("<Chat"))
                    {
                        // Chat lines are shown in the game console.
                        if (networkStatus == NetworkStatus.In_game || networkStatus == NetworkStatus.Getting_Level_Info)
                        {
                            Chat newMessage = (Chat)XmlFunctions.XmlDeserialize(typeof(Chat), new StringReader(mRecord.message));
                            GameData.console.AddMessage(newMessage.ToChatMessage());
                        }
                        
                    }
                }
            }
            return true;

        }
        /// <summary>
        /// Lets a resumed game continue from the sequence position stored in gameInProgress instead
        /// of 0.
        /// </summary>
        public static void SetLastMessageFromGameData()
        {
            lastMessage = GameData.gameInProgress;
        }
        
        /// <summary>
        /// Returns the network layer and the related GameData fields to a fresh local state. A host
        /// can first broadcast Quit and then leave its room. Afterwards, the next Activity call
        /// starts over from Idle and requests a username again.
        /// </summary>
        public static void ResetNetworkInfo(bool sendDisconnectToPlayers)
        {
            if (GameData.gameType == GameType.Host_Network)
            {
                if (sendDisconnectToPlayers)
                {
                    JoinRequest disconnectMessage = new JoinRequest(curUserName, GameData.gamePass, "Quit");
                    SendMessageEncoded(disconnectMessage, true);
                }
                // Remove the game room by leaving...
                GetInfo("leaveRoomID", GameData.GetGameType(), GameData.GetGameMode(), networkStatus);
            }
            // GameData
            GameData.status = GameStatus.Loading;

            // Switching gameType to Local here means that later calls no longer take the host-only
            // paths.
            GameData.gameType = GameType.Local;
            GameData.GetGameType();
            GameData.gameDataUpdate = GameDataUpdate.Idle;
            GameData.StartTime = 0;
            GameData.myPlayer = -1;

            gameDataUpdate = GameDataUpdate.Idle;

            // Must create gameRoomTable stuff fresh each time when reset...

            try { gameRoomTable.gameRoom.Clear(); }
            catch { }

            // Clearing the room ID makes later requests go out with roomID -1 until a new room is
            // selected.
            _ServerRoomID = -1;
            ServerRoomID = "";
            _grtRecord = -1;
            DownloadComplete = NetworkDownload.idle;
            DownloadResult = "";
            networkStatus = NetworkStatus.Idle;
            incomingMessages = new MessageQue();
            messagesToProcess = new MessageQue();
            NetworkSent = 0;
            NetworkReceived = 0;
            timeToGet = 2f;
            lastMessage = 0;
            DownloadAddress = "";
            RequestMyPlayer = false;
            incomingMessages = new MessageQue();
            messagesToProcess = new MessageQue();
            sendMessages.Clear();
            timeToSend = 0.5f;
            gameDataUpdate = GameDataUpdate.Idle;
        }
        /// <summary>
        /// Must be called repeatedly. Each call acts on the current networkStatus and
        /// DownloadComplete. A state that needs a finished request leaves everything unchanged and
        /// waits for a later call.
        /// </summary>
        public static void Activity()
        {
            switch (networkStatus)
            {
                #region IDLE
                // Idle always starts with a login request for the username.
                case NetworkStatus.Idle:
                    GetUserName();
                    networkStatus = NetworkStatus.Getting_Username;
                    break;
                #endregion
                #region GET USERNAME
                case NetworkStatus.Getting_Username:
                    switch (DownloadComplete)
                    {
                        case NetworkDownload.idle:
                        case NetworkDownload.inProgress:
                            break;
                        // Normal completion
                        case NetworkDownload.complete:
                            // On success the response text itself is the username. Then the room
                            // list is requested, and GetInfo moves the state to Connecting.
                            curUserName = DownloadResult;
                            GetInfo("find", GameData.GetGameType(), GameData.GetGameMode(), NetworkStatus.Connecting);
                            break;
                        // If an error occurs, we will use a randomized username.
                        case NetworkDownload.cancelled:
                        case NetworkDownload.error:
                            // A failed or cancelled login falls back to a name such as
                            // "gcABCDEFG", so the room request can still proceed.
                            curUserName = GetRandomUsername("gc", 7);
                            GetInfo("find", GameData.GetGameType(), GameData.GetGameMode(), NetworkStatus.Connecting);
                            break;
                    }
                    break;
                #endregion
                #region CONNECTING
                case NetworkStatus.Connecting:
                    switch (DownloadComplete)
                    {
                        case NetworkDownload.idle:
                        case NetworkDownload.inProgress:
                            break;
                        // Normal completion
                        case NetworkDownload.complete:
                            // Only a response containing a GameRoomTable advances the state. Any
                            // other completed text, or an error, leaves Connecting as it is.
                            if (DownloadResult.Contains("GameRoomTable"))
                            {
                                DownloadComplete = NetworkDownload.idle;
                                ParseGameRoomTable(DownloadResult);
                                networkStatus = NetworkStatus.Parsing_GameRoom_Data;
                                break;
                            }
                            break;
                        case NetworkDownload.error:
                        case NetworkDownload.cancelled:
                            break;
                    }
                    break;
                #endregion
                #region PARSING GAMEROOM DATA
                // DownloadComplete was reset to idle before parsing. A host then requests a room
                // ID, and the state becomes Assigning_Room_ID so the request is issued once.
                // Everyone else goes straight to choosing a room.
                case NetworkStatus.Parsing_GameRoom_Data:
                    if (GameData.gameType == GameType.Host_Network)
                    {
                        if (DownloadComplete == NetworkDownload.idle)
                        {
                            GetInfo("getRoomID", GameData.GetGameType(), GameData.GetGameMode(), NetworkStatus.Assigning_Room_ID);

                        }
                    }
                    else if (DownloadComplete == NetworkDownload.idle)
                    {
                        networkStatus = NetworkStatus.Choose_Game_Room;
                    }
                    break;
                #endregion
                #region HOST - Assigning Room ID
                case NetworkStatus.Assigning_Room_ID:
                    if (GameData.gameType == GameType.Host_Network)
                    {
                        switch (DownloadComplete)
                        {
                            case NetworkDownload.complete:
                                // A response containing "roomID" is matched to its record in the
                                // table and selects it through grtRecord. The host then moves to
                                // Setting_Host_options.
                                if (DownloadResult.Contains("roomID"))
                                {
                                    // Create object in gameRoomTable
                                    ParseRoomID(DownloadResult, false);
                                    networkStatus = NetworkStatus.Setting_Host_options;
                                    DownloadComplete = NetworkDownload.idle;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                #endregion
                #region GAME IN PROGRESS
                // All in-game states share one loop: queued messages are applied first, and only
                // with an empty queue do the send and poll timers run.
                case NetworkStatus.Setting_up_game:
                case NetworkStatus.Host_Setting_up_Level:
                case NetworkStatus.Starting_game:
                case NetworkStatus.Getting_Level_Info:
                case NetworkStatus.In_game:
                    // While any message is queued, nothing is sent or fetched on this call, and
                    // the timers are not advanced.
                    if (!ProcessMessages())
                    {
                        //Incoming messages are stored in a queue "incomingMessages".
                        //Activity will go thrhough all messages and process them 
                        //before grabbing more and saving them in the que.
                        switch (DownloadComplete)
                        {
                            // Normal downloading/processing
                            case NetworkDownload.idle:
                            case NetworkDownload.inProgress:
                                // A joiner without a seat yet asks the host for one, once per
                                // setup thanks to RequestMyPlayer.
                                if (GameData.gameType != GameType.Host_Network)
                                {
                                    if (GameData.myPlayer == -1 && !RequestMyPlayer)
                                    {
                                        RequestMyPlayerNumber();
                                    }
                                }
                                //Sending messages in a queue
                                if (timeToSend >= 0)
                                {
                                    // Counts down by the frame time. After the first send, sends
                                    // happen about once a second, one queued message each time.
                                    timeToSend = timeToSend - TimeManager.SecondDifference;
                                }
                                // Checked separately from the decrement, so the send happens on
                                // the same frame the timer goes negative.
                                if (timeToSend < 0)
                                {
                                    SendMessageInQue();
                                    timeToSend = 1f;
                                }
                                if (timeToGet >= 0)
                                {
                                    timeToGet = timeToGet - FlatRedBall.TimeManager.SecondDifference;
                                }
                                // When the poll timer runs out, messages after lastMessage are
                                // fetched, then the timer restarts at 2.5 seconds.
                                if (timeToGet < 0)
                                {
                                    GetMessage(lastMessage);
                                    timeToGet = 2.5f;
                                }
                                break;
                            // DownloadComplete value gets flagged in OnDownloadStringCompleted 
                            case NetworkDownload.complete:
                                DownloadComplete = NetworkDownload.idle;
                                break;

                            case NetworkDownload.error:
                            case NetworkDownload.cancelled:
                                DownloadComplete = NetworkDownload.idle;
                                break;
                        }
                    }
                    break;
                #endregion
                #region PREPARE TO JOIN GAME
                // Entering player setup. A host republishes its room as a new game, and a joiner
                // sends a join request. Both then wait here for the answer.
                case NetworkStatus.Entering_Player_Setup:
                    //Join the game via network
                    switch (DownloadComplete)
                    {
                        case NetworkDownload.idle:
                            // gameInProgress 2 marks the room as set up and waiting for players.
                            // Values above 2 are treated elsewhere as a game already under way.
                            if (GameData.gameType == GameType.Host_Network)
                            {
                                // Host waits in ready state until players arrive.
                                GameData.gameInProgress = 2;
                                UpdateGameRoom(GameData.gameInProgress, true);
                            }
                            else
                                JoinGameRoom(grtRecord);
                            break;
                        case NetworkDownload.inProgress:
                            break;
                        // Normal completion
                        case NetworkDownload.complete:
                            // The host needs nothing from the answer and simply proceeds to
                            // Setting_up_game.
                            if (GameData.gameType == GameType.Host_Network)
                            {
                                DownloadComplete = NetworkDownload.idle;
                                networkStatus = NetworkStatus.Setting_up_game;
                            }
                            else if (DownloadResult.Contains("GameRoom"))
                            {
                                // A joiner takes the room record and its GameData from the answer,
                                // and continues from the room's stored sequence position if a game
                                // is already running.
                                ParseRoomID(DownloadResult, true);
                                DownloadComplete = NetworkDownload.idle;
                                networkStatus = NetworkStatus.Setting_up_game;
                                // Remember the last message sent in current game setup and start for that point.
                                if (GameData.gameInProgress > 2)
                                    lastMessage = GameData.gameInProgress;
                            }
                            else
                            {
                                // Any other answer is treated as a failed join and ends in
                                // Closing_connection.
                                DownloadComplete = NetworkDownload.error;
                                networkStatus = NetworkStatus.Closing_connection;
                            }

                            break;
                        case NetworkDownload.error:
                        case NetworkDownload.cancelled:
                            break;

                    }
                    break;
                    #endregion
            }
        }
    }
}
