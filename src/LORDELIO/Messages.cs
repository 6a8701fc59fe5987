/*
 * Plain records for a game room's messages, join requests and chat lines, with two formatters.
 */
using System;
using System.Collections.Generic;

namespace LORDELIO
{
    // the messages of a game room as the server sends them
    public class MessageQue
    {
        public List<MessageRecord> messages = new List<MessageRecord>();

        public MessageQue()
        {
        }
    }
    public class MessageRecord
    {
        public int seqID;
        public string sender;
        public string message;
        public string time;

        public MessageRecord()
        {
        }
        public MessageRecord(string _sender, string _message)
        {
            sender = _sender;
            message = _message;
        }
        public string ToPhpString()
        {
            // Each value is percent-escaped, so an '&' or '=' inside it cannot start a new field.
            // Each part begins with '&' so it can follow other query fields. A null sender or
            // message throws.
            return "&sender=" + Uri.EscapeDataString(sender) + "&message=" + Uri.EscapeDataString(message);
        }
    }
    public class JoinRequest
    {
        public string sender;
        public string gamePass;
        public string action;

        public JoinRequest()
        {
        }
        public JoinRequest(string _sender, string _gamePass, string _action)
        {
            sender = _sender;
            gamePass = _gamePass;
            action = _action;
        }
    }
    public class Chat
    {
        public string sender;
        public string text;

        public Chat()
        {
        }
        public string ToChatMessage()
        {
            // Formats a log line as the sender, a colon and a space, then the text.
            return sender + ": " + text;
        }
    }
}
