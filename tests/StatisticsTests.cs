/*
 * Saves career and high-score data through the game's Highscores2 storage and loads it back. Each
 * test turns trial mode off, because in trial nothing is saved, and Dispose turns it back on for
 * the tests that follow. Each round trip compares the ToSV strings taken after the save with those
 * rebuilt by LoadStatistics after the in-memory lists are cleared. The last test checks the ribbon
 * awards, the experience added for them, and the level derived from experience.
 */
using LORDELIO;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class StatisticsTests : System.IDisposable
    {
        // the game's own Highscores2 storage, attached at start and loaded as the start screen loads it
        static void ReadyStorage()
        {
            // One Step comes first, so the storage is attached before it is checked. Loading
            // starts only if saving or loading is not yet allowed.
            TestGame.Instance.Step();
            if (!Highscores2.Storage.Instance.SafeToLoadOrSave)
                Highscores2.Storage.Instance.StartLoading();
            Assert.True(Highscores2.Storage.Instance.SafeToLoadOrSave);
        }

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
        }

        static void AllCategories(Ribbons r, int points)
        {
            // Sets all nine ribbon categories to the same count.
            r.MostLetters = points; r.MostWords = points; r.LongestWord = points;
            r.BestWordScore = points; r.TotalWordLength = points; r.Knockouts = points;
            r.Twirls = points; r.Defense = points; r.Score = points;
        }

        [Fact]
        public void ACareerAndAGameComeBackFromStorageEqual()
        {
            Guide.SimulateTrialMode = false;
            ReadyStorage();
            string tag = "RoundTrip";
            Career career = Statistics.GetCareer(tag);

            GameStats game = new GameStats();
            game.gamertag = tag;
            game.Rank = 1;
            game.Period[0].Score = 140; game.Period[0].Words = 6; game.Period[0].Experience = 20;
            game.Period[1].BestWordScore = 40; game.Period[1].BestWord = "zebra".ToCharArray();
            game.Period[2].RibbonsEarned.Score = 3; game.Period[2].RibbonsEarned.Twirls = 2;
            Awards awards = new Awards();
            awards.SetAward(Award.FiveLetterWord, true);

            Statistics.UpdateStatistics(tag, 1, game.Experience, game, awards, true);
            Assert.True(Statistics.SaveStatistics(true));
            // The snapshots are taken after the save, so they hold what was written out.
            string careerSV = career.ToSV();
            string gameSV = game.ToSV();

            // Clearing both lists makes LoadStatistics rebuild them from storage rather than keep
            // the objects in memory.
            Statistics.Careers.Clear();
            Statistics.HighScores.Clear();
            Statistics.LoadStatistics();

            Assert.Equal(careerSV, Statistics.GetCareer(tag).ToSV());
            // The saved game must come back among the high scores under its gamertag, field for
            // field as ToSV writes them.
            Assert.Contains(Statistics.HighScores, h => h.gamertag == tag && h.ToSV() == gameSV);
        }

        [Fact]
        public void ACareerCreatedBetweenAnUpdateAndTheSaveLeavesTheUpdatedCareerSaved()
        {
            Guide.SimulateTrialMode = false;
            ReadyStorage();
            Career career = Statistics.GetCareer("Zoe");
            GameStats game = new GameStats();
            game.gamertag = "Zoe";
            game.Period[0].Score = 90; game.Period[0].Experience = 30;

            Statistics.UpdateStatistics("Zoe", 2, game.Experience, game, new Awards(), false);
            Statistics.GetCareer("Adam");   // a new player, sorted in before Zoe
            Assert.True(Statistics.SaveStatistics(false));
            // career still refers to Zoe's object. After "Adam" is sorted in ahead of her, the
            // save must still write her updated record under her name.
            string careerSV = career.ToSV();

            Statistics.Careers.Clear();
            Statistics.LoadStatistics();
            Assert.Equal(careerSV, Statistics.GetCareer("Zoe").ToSV());
        }

        [Fact]
        public void RibbonsInEveryCategoryGrantBlueRibbonProAndRibbonCollectorOnce()
        {
            Guide.SimulateTrialMode = false;
            ReadyStorage();
            string tag = "Ribbons";
            Career career = Statistics.GetCareer(tag);

            GameStats game = new GameStats();
            game.gamertag = tag;
            // Ribbons go into all categories in each of the three periods, with 3, 2 and 1 points.
            AllCategories(game.Period[0].RibbonsEarned, 3);
            AllCategories(game.Period[1].RibbonsEarned, 2);
            AllCategories(game.Period[2].RibbonsEarned, 1);
            int experienceBefore = game.Experience;

            Statistics.UpdateStatistics(tag, 0, game.Experience, game, new Awards(), false);

            Assert.True(career.AwardsEarned.earned[(int)Award.BlueRibbonPro]);
            Assert.True(career.AwardsEarned.earned[(int)Award.RibbonCollector]);
            Assert.True(career.Totals.Experience > experienceBefore);
            // The level is the floor of the square root of the experience divided by 7. For
            // example, 700 experience gives √100 = 10, so level 10.
            Assert.Equal(career.Level, (int)System.Math.Floor(System.Math.Sqrt(career.Totals.Experience / 7)));
            // SetAward returns false here because RibbonCollector is already set; it is granted
            // only once.
            Assert.False(career.AwardsEarned.SetAward(Award.RibbonCollector, true));
        }
    }
}
