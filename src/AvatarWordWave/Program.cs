namespace AvatarWordWave
{
    #region Using Statements

    using System;

    #endregion

    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        #region Methods

        /// <summary>
        /// The main entry-point for the application.
        /// </summary>
        /// <param name="args">The arguments.</param>
        [STAThread]
        private static void Main(string[] args)
        {
            // Run blocks until the game loop exits; the using block then disposes the game.
            using (AvatarWordWaveGame game = new AvatarWordWaveGame())
            {
                game.Run();
            }
        }

        #endregion
    }
}
