// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE Guide): the game is never paid for here,
// nobody signs in, and a Guide screen or message box is "visible" until the next update.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        /// <summary>Only a test may set this to false; the game answers unpaid.</summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>True from a Show* call until the next GamerServicesComponent.Update.</summary>
        public static bool IsVisible { get; internal set; }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            IsVisible = true;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            IsVisible = true;
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            IsVisible = true;
            Console.WriteLine(title);
            Console.WriteLine(text);
            return new CompletedResult(state);
        }
    }

    /// <summary>An asynchronous call that is over as soon as it is made.</summary>
    internal sealed class CompletedResult : IAsyncResult
    {
        static readonly System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(true);
        internal readonly object Value;

        public CompletedResult(object state, object value = null) { AsyncState = state; Value = value; }

        public object AsyncState { get; }
        public System.Threading.WaitHandle AsyncWaitHandle { get { return done; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
