/*
 * Checks the main menu on the shared TestGame. The constructor brings the game to the menu before
 * each test. Tests read the menu through reflection on gcMenuScreen's private fields and its own
 * GetMenuItemAtY method, and through named texts on camera 1's layer. Press waits 0.2 s after each
 * key so the menu takes the next one. GoTo presses Down until the wanted item is under the
 * selector. The Exit Game test resets private Game fields and reopens the menu, so the rest of the
 * run goes on with the same game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AvatarWordWave.Screens;
using FlatRedBall;
using FlatRedBall.Graphics;
using LORDELIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Unlike MatchTests, this also takes public members, because the same flags are used for
        /// private Game fields and for the menu's method.
        /// </summary>
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly TestGame game = TestGame.Instance;

        public MenuTests()
        {
            game.ToMenu();
        }

        static gcMenuScreen Menu
        {
            // The cast throws if the current screen is not the menu, which the constructor makes
            // sure of first.
            get { return (gcMenuScreen)ScreenManager.CurrentScreen; }
        }

        static object Private(string name)
        {
            return typeof(gcMenuScreen).GetField(name, any).GetValue(Menu);
        }

        /// <summary>The item under the selector, as the menu itself finds it.</summary>
        static string Highlighted()
        {
            Sprite selector = SpriteManager.Cameras[1].Layer.Sprites.FindByName(Strings.selector);
            // The selector's Y goes to the menu's own lookup, so tests see the same item the menu
            // acts on.
            return (string)typeof(gcMenuScreen).GetMethod("GetMenuItemAtY", any).Invoke(Menu, new object[] { selector.Y });
        }

        static Text MenuText(string name)
        {
            return SpriteManager.Cameras[1].Layer.Texts.FindByName(name);
        }

        // a press, then time enough that the menu takes the next one
        void Press(Keys key)
        {
            game.Press(key);
            game.Seconds(0.2);
        }

        void GoTo(string item)
        {
            // The list has nine items and wraps, so ten presses are enough to reach any item.
            // StartsWith is used because some labels carry a suffix, such as "Sound FX: ON".
            for (int i = 0; i < 10 && !Highlighted().StartsWith(item); i++)
                Press(Keys.Down);
            Assert.StartsWith(item, Highlighted());
        }

        [Fact]
        public void UpAndDownMoveOverEveryItemAndTheRightPanelFollows()
        {
            GoTo("Start Match");
            // items and panels are paired by index: after each Down, items[i] is highlighted and
            // displayPanel reads panels[i]. The last entry shows that Down from BUY NOW wraps back
            // to Start Match.
            string[] items = { "Careers", "Awards", "Hall of Fame", "Change AI Avatars", "Sound FX", "How to Play", "Exit Game", "BUY NOW", "Start Match" };
            string[] panels = { "Career", "Awards", "HallOfFame", "None", "None", "Help", "BuyNow", "BuyNow", "None" };
            for (int i = 0; i < items.Length; i++)
            {
                Press(Keys.Down);
                Assert.StartsWith(items[i], Highlighted());
                Assert.Equal(panels[i], Private("displayPanel").ToString());
            }
            // Up from Start Match wraps back to BUY NOW. That label has no suffix, so Equal is
            // used.
            Press(Keys.Up);
            Assert.Equal("BUY NOW", Highlighted());
        }

        [Fact]
        public void CareersAwardsAndHallOfFameShowTheirPanelsWithTheirBuyNowTextsInTrial()
        {
            // items, tops and bottoms are paired by index. The one-second wait lets each panel
            // fill its texts before they are read.
            string[] items = { "Careers", "Hall of Fame", "Awards" };
            string[] tops = { "Player1", "Best Scores", "Player1" };
            string[] bottoms = { "BUY NOW to save statistics!", "BUY NOW to start saving High scores!", "BUY NOW to save Awards!" };
            for (int i = 0; i < items.Length; i++)
            {
                GoTo(items[i]);
                game.Seconds(1);
                Assert.Equal(tops[i], MenuText(Strings.rCareer).DisplayText);
                Assert.True(MenuText(Strings.rDescription).Visible);
                // the Hall of Fame shows the best word instead, when it has one
                string bottom = items[i] == "Hall of Fame" && Statistics.HighScores.Count > 0 ? "Best Word:" : bottoms[i];
                Assert.StartsWith(bottom, MenuText(Strings.rDescription).DisplayText.Trim());
                // Each of these panels also turns camera 3 on to draw to the screen.
                Assert.True(SpriteManager.Cameras[3].DrawsToScreen);
            }
        }

        [Fact]
        public void ChangeAIAvatarsGivesTheAIPlayersNewNamesAndAvatars()
        {
            GoTo("Change AI Avatars");
            string[] names = new string[4];
            object[] looks = new object[4];
            for (int i = 1; i < 4; i++)
            {
                Assert.Equal(PlayerType.AI, GameData.Player[i].playerType);
                names[i] = GameData.Player[i].Name;
                // NotSame below compares references, so each AI player must get a new Description
                // object, not only different looks.
                looks[i] = GameData.Player[i].avatar.Description;
            }
            Press(Keys.Enter);
            for (int i = 1; i < 4; i++)
            {
                Assert.NotEqual(names[i], GameData.Player[i].Name);
                Assert.NotSame(looks[i], GameData.Player[i].avatar.Description);
            }
            // Only the AI slots change; the human in slot 0 keeps the name "Player1".
            Assert.Equal("Player1", GameData.Player[0].Name);
        }

        [Fact]
        public void SoundFXTogglesTheSound()
        {
            GoTo("Sound FX");
            // The volume goes from 100 to 0 and back, and the item's label shows ON or OFF to
            // match.
            Assert.Equal(100, GameData.SoundVolume);
            Press(Keys.Enter);
            Assert.Equal(0, GameData.SoundVolume);
            Assert.Equal("Sound FX: OFF", Highlighted());
            Press(Keys.Enter);
            Assert.Equal(100, GameData.SoundVolume);
            Assert.Equal("Sound FX: ON", Highlighted());
        }

        [Fact]
        public void APlayerJoinsWithStartOnPadTwoTakesANewAvatarWithYAndLeavesWithBack()
        {
            // D1 makes slot 1 a local player on pad two, named "Player2", and the menu's gamer2
            // text shows that name.
            Press(Keys.D1);
            Assert.Equal(PlayerType.Local, GameData.Player[1].playerType);
            Assert.Equal(PlayerIndex.Two, GameData.Player[1].pIndex);
            Assert.Equal("Player2", GameData.Player[1].Name);
            Assert.Equal("Player2", MenuText("gamer2").DisplayText);

            object look = GameData.Player[1].avatar.Description;
            Press(Keys.D4);
            Assert.NotSame(look, GameData.Player[1].avatar.Description);

            // D2 turns the slot back into an AI player with an AI name, and the label goes back to
            // "PRESS START".
            Press(Keys.D2);
            Assert.Equal(PlayerType.AI, GameData.Player[1].playerType);
            Assert.NotEqual("Player2", GameData.Player[1].Name);
            Assert.Equal("PRESS START", MenuText("gamer2").DisplayText);
        }

        [Fact]
        public void BuyNowShowsTheMarketplaceMessageAndTheGameStaysInTrial()
        {
            GoTo("BUY NOW");
            // Console output is captured so the marketplace message can be checked. The old writer
            // is put back in finally so later output is not lost.
            TextWriter console = System.Console.Out;
            StringWriter output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                Press(Keys.Enter);
                game.Seconds(1);
            }
            finally
            {
                System.Console.SetOut(console);
            }
            Assert.Contains("Cannot open Marketplace", output.ToString());
            Assert.True(Guide.IsTrialMode);
            Assert.True(TestGame.On<gcMenuScreen>());
        }

        [Fact]
        public void ExitGameAsksTheGameToExit()
        {
            GoTo("Exit Game");
            // _shouldExit is a private field of the framework's Game class. Reading it shows the
            // exit request without the game actually stopping.
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", any);
            Assert.False((bool)shouldExit.GetValue(game));
            Press(Keys.Enter);
            Assert.True((bool)shouldExit.GetValue(game));

            // the test run goes on with the same game: it stays, and the menu is opened again
            shouldExit.SetValue(game, false);
            // _suppressDraw is cleared along with _shouldExit so the game draws frames again.
            typeof(Game).GetField("_suppressDraw", any).SetValue(game, false);
            // The menu is set to finish into a new gcMenuScreen, and ToMenu then waits for that
            // screen to come up.
            Menu.NextScreen = "AvatarWordWave.Screens.gcMenuScreen";
            Menu.IsActivityFinished = true;
            game.ToMenu();
        }
    }
}
