/*
 * Checks the start of the game: the start screen, once the arena has loaded, lays out letter cubes
 * spelling "pressstart". Pressing start then sets up four players, the human in slot 0 and AI
 * players in the other three.
 */
using System.Linq;
using AvatarWordWave.Layers;
using AvatarWordWave.Screens;
using LORDELIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheSplashesAndTheArenaLeadToTheStartScreenSpellingPressStart()
        {
            TestGame game = TestGame.Instance;
            // A match left running by another test is quit first, because Until only steers back
            // from the menu.
            if (TestGame.On<RinkScreen>())
                game.QuitMatch();
            // other tests may have gone on to the menu: B there (off Exit Game) goes back to the start screen
            game.Until(() => { if (TestGame.On<gcMenuScreen>()) { game.Press(Keys.Up); game.Press(Keys.Escape); } return TestGame.On<gcStartScreen>() && ArenaSceneGameState.ArenaLoaded; });
            game.Seconds(1);

            // The first ten cubes in the pool, with their codes read as chars, spell the start
            // screen's message.
            string cubes = new string(LetterPool.Letters.Take(10).Select(l => (char)l.LetterNum).ToArray());
            Assert.Equal("pressstart", cubes);
        }

        [Fact]
        public void PressingStartSetsUpFourPlayersAndOpensTheMenu()
        {
            TestGame game = TestGame.Instance;
            // ToMenu presses start, which sets up the players checked below.
            game.ToMenu();

            Assert.Equal(PlayerIndex.One, GameData.controllingPlayer);
            Assert.Equal(4, GameData.Player.Count);
            Assert.Equal("Player1", GameData.Player[0].Name);
            Assert.Equal(PlayerType.Local, GameData.Player[0].playerType);
            for (int i = 1; i < 4; i++)
            {
                Assert.Equal(PlayerType.AI, GameData.Player[i].playerType);
                Assert.False(string.IsNullOrEmpty(GameData.Player[i].Name));
            }
        }
    }
}
