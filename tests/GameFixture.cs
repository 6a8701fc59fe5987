using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AvatarWordWave.Layers;
using AvatarWordWave.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("AvatarWordWave.Tests.StartTestsFirst", "AvatarWordWave.Tests")]

namespace AvatarWordWave.Tests
{
    /// <summary>The game itself, started once for all the tests that need it (under a display, e.g. xvfb-run),
    /// stepped frame by frame with the keys a test holds.</summary>
    public class TestGame : AvatarWordWaveGame
    {
        /// <summary>
        /// Game time per step. MatchTests raises it to 0.1 for a long run and sets it back to 1/30
        /// afterwards.
        /// </summary>
        public static double Frame = 1 / 30.0;
        static TestGame game;
        // the keys a test holds down
        internal static readonly HashSet<Keys> held = new HashSet<Keys>();
        TimeSpan total;

        public static TestGame Instance
        {
            get
            {
                if (game == null)
                {
                    // A fresh file under the temp folder for each run, so no earlier run's high
                    // scores are ever read.
                    Highscores2.Storage.FilePath = Path.Combine(Path.GetTempPath(), "AvatarWordWaveTests", Guid.NewGuid() + ".xml");
                    FlatRedBall.FlatRedBallServices.Random = new Random(7);   // the same game every run
                    // The game reads its keyboard from held only, so a test presses keys by adding
                    // them to the set.
                    Stubs.VirtualGamePads.ReadKeyboard = () => new KeyboardState(new List<Keys>(held).ToArray());
                    game = new TestGame();
                    // One frame runs first so the game is set up before its platform's focus flag
                    // is forced on.
                    game.RunOneFrame();
                    // the window has the focus (no event loop runs to say so)
                    const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
                    // Game's private Platform field is reached by reflection; if that name is not
                    // found, GetField returns null and the set throws.
                    object platform = typeof(Game).GetField("Platform", any).GetValue(game);
                    platform.GetType().GetProperty("IsActive", any).SetValue(platform, true);
                }
                return game;
            }
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                // Every step is exactly one Frame long: 30 steps at 1/30 s advance total by one
                // second.
                TimeSpan elapsed = TimeSpan.FromSeconds(Frame);
                total += elapsed;
                GameTime time = new GameTime(total, elapsed);
                // Update then Draw, the order the real loop uses, so drawing code runs in tests as
                // well.
                Update(time);
                Draw(time);
            }
        }

        public void Seconds(double seconds)
        {
            // Rounds up, so at least the time asked for passes: at 0.1 s a frame, 0.25 s runs 3
            // frames.
            Step((int)Math.Ceiling(seconds / Frame));
        }

        /// <summary>Holds the key for a frame, then lets it go for a frame.</summary>
        public void Press(Keys key)
        {
            held.Add(key);
            // The key stays down for one frame and is up the next, so the game sees both the press
            // and the release.
            Step();
            held.Remove(key);
            Step();
        }

        /// <summary>Steps until the condition holds; fails after the given seconds of game time.</summary>
        public void Until(Func<bool> condition, double seconds = 60)
        {
            // The condition is tested before each step, so one that already holds costs no frame.
            // t counts game time, not wall time.
            for (double t = 0; !condition(); t += Frame)
            {
                // The message gives the screen, the clock and the pause and splash state, to show
                // where the game got stuck.
                Assert.True(t < seconds, "timed out on " + ScreenManager.CurrentScreen + " at " + FlatRedBall.TimeManager.CurrentTime + " paused " + pauseGame + " state " + ActiveGameState + " splash " + SynapseGaming.LightingSystem.Core.SplashScreen.DisplayComplete);
                Step();
            }
        }

        public static bool On<T>() where T : Screen
        {
            return ScreenManager.CurrentScreen is T;
        }

        /// <summary>From wherever the game is, on to the main menu with the players set up.</summary>
        public void ToMenu()
        {
            if (On<RinkScreen>())
                QuitMatch();
            Until(() => On<gcStartScreen>() || On<gcMenuScreen>());
            if (On<gcStartScreen>())
            {
                // Enter is only pressed once the arena has loaded.
                Until(() => ArenaSceneGameState.ArenaLoaded);
                Until(() => { Press(Keys.Enter); return On<gcMenuScreen>(); });
            }
            Seconds(3);
        }

        /// <summary>From wherever the game is, into a match after GO: Start Match, the intro card taken away, the tutorial skipped.</summary>
        public void ToMatch()
        {
            if (On<RinkScreen>()) QuitMatch();
            ToMenu();
            const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            Screen menu = ScreenManager.CurrentScreen;
            // The selector sprite comes from the screen's private sprite list, found by name.
            FlatRedBall.Sprite selector = ((FlatRedBall.SpriteList)typeof(Screen).GetField("mSprites", any).GetValue(menu)).FindByName(LORDELIO.Strings.selector);
            Until(() =>
            {
                // Asks the menu itself which item lies at the selector's height, rather than
                // counting presses.
                string item = (string)typeof(gcMenuScreen).GetMethod("GetMenuItemAtY", any).Invoke(menu, new object[] { selector.Y });
                if (item != null && item.Contains(LORDELIO.Strings.Start_Match)) return true;
                // Up until Start Match is reached, with 0.1 s between presses for the menu to take
                // each one.
                Press(Keys.Up);
                Seconds(0.1);
                return false;
            }, 10);
            Until(() => { Press(Keys.Enter); return On<RinkScreen>(); }, 10);
            Until(() =>
            {
                // The tutorial dialog is skipped with Escape; any other dialog, and the intro
                // before GO, are taken away with Enter.
                if (DialogScreen.isUp) Press(DialogScreen.dlgType == DialogType.Tutorial ? Keys.Escape : Keys.Enter);
                else if (!LORDELIO.Race.startedRace) Press(Keys.Enter);
                // Done only when the race has started and no dialog is left up.
                return LORDELIO.Race.startedRace && !DialogScreen.isUp;
            }, 30);
        }

        /// <summary>Quits the running match through the Stats dialog (P, then B on "Quit Match"), back to the menu.</summary>
        public void QuitMatch()
        {
            Until(() =>
            {
                // Escape closes any dialog, P opens the Stats dialog during a running match, and
                // otherwise the game just steps until the menu appears.
                if (DialogScreen.isUp) Press(Keys.Escape);
                else if (On<RinkScreen>() && !LORDELIO.Race.raceFinished) Press(Keys.P);
                else Step();
                return On<gcMenuScreen>();
            }, 30);
        }
    }

    /// <summary>The tests share one game: they run in one fixed order (the start screen's first), so every run
    /// plays the same game.</summary>
    public class StartTestsFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            // The StartTests collection comes first and the rest follow in ordinal name order, so
            // the order never depends on the culture.
            return collections.OrderBy(c => c.DisplayName.EndsWith(".StartTests") ? 0 : 1).ThenBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }
}
