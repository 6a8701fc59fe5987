using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AvatarWordWave.Screens;
using AvatarWrapper;
using LORDELIO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class MatchTests : IDisposable
    {
        readonly TestGame game = TestGame.Instance;

        // leaves no match running: Start opens the Stats dialog, B there is Quit Match
        public void Dispose()
        {
            if (!TestGame.On<RinkScreen>()) return;
            game.Until(() =>
            {
                if (DialogScreen.isUp) game.Press(Keys.Escape);
                else if (Race.startedRace && !Race.raceFinished) game.Press(Keys.P);
                return TestGame.On<gcMenuScreen>();
            }, 60);
        }

        // the letters in the human's rack, as the HUD shows them
        static string Rack()
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic;
            PlayerLetters rack = (PlayerLetters)typeof(IndividualHUD).GetField("Letters", any).GetValue(HUD.individual[0]);
            FlatRedBall.Sprite[] shown = (FlatRedBall.Sprite[])typeof(PlayerLetters).GetField("Letters", any).GetValue(rack);
            int[] codes = (int[])typeof(PlayerLetters).GetField("LetterNumbers", any).GetValue(rack);
            return new string(Enumerable.Range(0, 7).Where(i => shown[i].Visible).Select(i => (char)codes[i]).ToArray());
        }

        // with an empty rack, the human skates over letter cubes showing these letters, one a frame
        void PickUp(string letters)
        {
            MyAvatar me = GameData.Player[0].avatar;
            game.Until(() => LetterPool.Letters.Count(l => l.Enabled) >= letters.Length, 10);
            HUD.individual[0].LoseLetter(true);
            foreach (char c in letters)
            {
                Letter cube = LetterPool.Letters.First(l => l.Enabled);
                cube.UpdateTexture(c);
                cube.Center = me.boundingSphere.Center;
                game.Step();
                Assert.False(cube.Enabled);
            }
        }

        static Stats Period(int player)
        {
            return GameData.Player[player].avatar.GameStat.Period[GameData.curRound - 1];
        }

        [Fact]
        public void AMatchRunsItsThreePeriodsBackToTheMenuAndCountsInTheHumansCareerWithoutSavingInTrial()
        {
            string file = Highscores2.Storage.FilePath;
            byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            game.ToMenu();
            string human = GameData.Player[0].Name;
            int games = Statistics.GetCareer(human).TotalGames, words = Statistics.GetCareer(human).Totals.Words;

            game.ToMatch();
            PickUp("cat");
            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);
            int ribbonDialogs = 0, aiWords = 0;
            TestGame.Frame = 0.1;
            try
            {
                game.Until(() =>
                {
                    if (DialogScreen.isUp && DialogScreen.dlgType == DialogType.Ribbon)
                    {
                        ribbonDialogs++;
                        aiWords += Enumerable.Range(1, 3).Sum(p => Period(p).Words);
                        game.Press(Keys.Enter);
                        game.Until(() => !DialogScreen.isUp, 5);
                    }
                    return TestGame.On<gcMenuScreen>();
                }, 3 * 60);
            }
            finally { TestGame.Frame = 1 / 30.0; }

            Assert.Equal(3, ribbonDialogs);
            Assert.True(aiWords > 0);
            Assert.Equal(games + 1, Statistics.GetCareer(human).TotalGames);
            Assert.Equal(words + 1, Statistics.GetCareer(human).Totals.Words);
            // in trial nothing is saved, so the high scores the menu reloads are those of the untouched file
            Assert.True(Guide.IsTrialMode);
            Assert.Equal(before, File.Exists(file) ? File.ReadAllBytes(file) : null);
        }

        [Fact]
        public void LettersPickedUpGoIntoTheRackAndAWordSubmittedWithLTScoresAndLaunchesTheWave()
        {
            game.ToMatch();
            PickUp("cat");
            Assert.Equal("cat", Rack());
            int score = Period(0).Score;

            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);

            Assert.Equal("", Rack());
            Assert.True(Period(0).Score > score);
            Assert.True(GameData.Player[0].avatar.wave.Active);
        }

        [Fact]
        public void AWrongWordCostsTheHighlightedLetterAndScoresNothing()
        {
            game.ToMatch();
            PickUp("xqz");
            int score = Period(0).Score;

            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);

            Assert.Equal("xq", Rack());
            Assert.Equal(score, Period(0).Score);
        }

        [Fact]
        public void StartPausesTheMatchInTheStatsDialogAndAResumesIt()
        {
            game.ToMatch();
            game.Press(Keys.P);
            Assert.True(DialogScreen.isUp);
            Assert.Equal(DialogType.Stats, DialogScreen.dlgType);
            double left = Race.curRaceTime;
            game.Seconds(2);
            Assert.Equal(left, Race.curRaceTime);

            game.Press(Keys.Enter);
            game.Seconds(2);
            Assert.False(DialogScreen.isUp);
            Assert.True(Race.curRaceTime < left);
        }
    }
}
