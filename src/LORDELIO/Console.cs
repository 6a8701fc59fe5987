/*
 * Holds log lines in the order they were added; callers read the public list directly.
 */
using System.Collections.Generic;

namespace LORDELIO
{
    // the game's debug and chat log
    public class Console
    {
        public List<string> messages = new List<string>();

        public Console()
        {
        }
        public void AddMessage(string message)
        {
            messages.Add(message);
        }
    }
}
