/*
 * Checks the How to Play panel and the tutorial match on the shared TestGame, reading the menu's
 * private fields through MenuField. The first test pages through the tutorial text with Right and
 * Left. The second starts the tutorial with X and closes the intro and first page. It then moves
 * the human onto letter cubes until the first HUD page shows, and skips the rest with Escape. The
 * match is quit in finally, so a failing assert does not leave the next test inside a match.
 */
using System.Linq;
using System.Reflection;
using AvatarWordWave.Screens;
using FlatRedBall.Graphics;
using LORDELIO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class TutorialTests
    {
        static object MenuField(string name)
        {
            return typeof(gcMenuScreen).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ScreenManager.CurrentScreen);
        }

        [Fact]
        public void HowToPlayPagesWithLeftAndRight()
        {
            TestGame game = TestGame.Instance;
            game.ToMenu();
            // Down is pressed until the Help panel shows. The one-second wait lets the panel
            // settle before paging.
            game.Until(() => { if (MenuField("displayPanel").ToString() != "Help") game.Press(Keys.Down); return MenuField("displayPanel").ToString() == "Help"; }, 15);
            game.Seconds(1);

            game.Press(Keys.Right);
            // One more Step lets the panel update its text after the key. The first Right shows
            // page 0, Right again shows page 1, and Left goes back to page 0.
            game.Step();
            Assert.Equal(Tutorial.text[0], ((Text)MenuField("howToPlay")).DisplayText);
            // Waits 0.2 s, as MenuTests' Press does, so the next key is taken.
            game.Seconds(0.2);
            game.Press(Keys.Right);
            game.Step();
            Assert.Equal(Tutorial.text[1], ((Text)MenuField("howToPlay")).DisplayText);
            game.Seconds(0.2);
            game.Press(Keys.Left);
            game.Step();
            Assert.Equal(Tutorial.text[0], ((Text)MenuField("howToPlay")).DisplayText);
        }

        [Fact]
        public void XPlaysTheTutorialMatchWhosePagesComeUpOnTheirTriggersAndEscapeSkipsIt()
        {
            TestGame game = TestGame.Instance;
            game.ToMenu();
            try
            {
                game.Until(() => { if (MenuField("displayPanel").ToString() != "Help") game.Press(Keys.Down); return MenuField("displayPanel").ToString() == "Help"; }, 15);
                game.Seconds(1);
                game.Press(Keys.X);
                // X on the Help panel opens a match with the tutorial turned on.
                game.Until(() => TestGame.On<RinkScreen>());
                Assert.True(Tutorial.IsTutorial);

                // the intro card goes with Enter, and the first page comes up
                game.Until(() => { if (!DialogScreen.isUp) game.Press(Keys.Enter); return DialogScreen.isUp; }, 20);
                Assert.Equal(DialogType.Tutorial, DialogScreen.dlgType);
                // The page text begins with its title, a newline, then its trigger text.
                Assert.StartsWith(Tutorial.title[0] + "\n" + Tutorial.triggerText[0], DialogScreen.Text);
                game.Press(Keys.X);   // X turns only a Ribbon or Stats dialog into the other
                Assert.Equal(DialogType.Tutorial, DialogScreen.dlgType);
                Assert.StartsWith(Tutorial.title[0] + "\n" + Tutorial.triggerText[0], DialogScreen.Text);
                game.Until(() => { if (DialogScreen.isUp) game.Press(Keys.Enter); return !DialogScreen.isUp; }, 5);
                Assert.True(Tutorial.IsTutorial);

                // after GO, Player 0 skates over two letters: the first HUD page comes up (Enter passes other pages)
                game.Until(() => Race.startedRace, 20);
                string hud = Tutorial.title[(int)TutorialPage.Player_HUD1];
                game.Until(() =>
                {
                    if (DialogScreen.isUp && !DialogScreen.Text.StartsWith(hud)) game.Press(Keys.Enter);
                    // Only cubes with codes above 4 are letters, so the avatar is moved onto
                    // letters only. Other tutorial pages are passed with Enter until the HUD page
                    // shows.
                    Letter letter = LetterPool.Letters.FirstOrDefault(l => l.Enabled && l.LetterNum > 4);
                    if (letter != null)
                    {
                        // Only X and Z are set, so the avatar keeps its own height on the rink.
                        GameData.Player[0].avatar.Position.X = letter.Center.X;
                        GameData.Player[0].avatar.Position.Z = letter.Center.Z;
                    }
                    game.Step();
                    return DialogScreen.isUp && DialogScreen.Text.StartsWith(hud);
                }, 20);
                // shown records which pages have come up; the HUD page must now be marked.
                Assert.True(Tutorial.shown[(int)TutorialPage.Player_HUD1]);

                // Escape (B, "Skip Tutorial") ends the tutorial
                game.Until(() => { if (DialogScreen.isUp) game.Press(Keys.Escape); return !DialogScreen.isUp; }, 5);
                Assert.False(Tutorial.IsTutorial);
            }
            finally
            {
                // QuitMatch runs even after a failed assert, so the next test does not start
                // inside the tutorial match.
                game.QuitMatch();
            }
        }
    }
}
