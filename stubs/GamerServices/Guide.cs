// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE Guide): the game is never paid for here.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>Only a test may set this to false; the game answers unpaid.</summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }
    }
}
