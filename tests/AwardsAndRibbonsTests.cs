/*
 * Unit checks on the award, ribbon and stats records, built directly without the game. They check
 * that awards count once across a career and a game, that a period reports the right ribbon points
 * and blues, and that the text form of stats survives a round trip.
 */
using LORDELIO;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class AwardsAndRibbonsTests
    {
        [Fact]
        public void AnAwardCountsOnlyOnce()
        {
            Awards career = new Awards();
            Assert.True(career.SetAward(Award.WaveMaker, true));
            Assert.False(career.SetAward(Award.WaveMaker, true));

            // a new game starts from the career's awards, so the award is not new there either
            Awards game = new Awards();
            game.UpdateAwards(career, false);
            Assert.False(game.SetAward(Award.WaveMaker, true));
            Assert.True(game.SetAward(Award.PerfectTwirl, true));

            // Merging back with true leaves the career holding both its old award and the one
            // newly earned in the game.
            career.UpdateAwards(game, true);
            Assert.True(career.earned[(int)Award.WaveMaker]);
            Assert.True(career.earned[(int)Award.PerfectTwirl]);
        }

        [Fact]
        public void APeriodHoldsNoRibbonToBlueAndACareerCounts()
        {
            Ribbons period = new Ribbons();
            period.Score = 5;
            period.Defense = -1;
            period.Twirls = 2;

            // Only Score reaches a blue here, while Defense at -1 and Twirls at 2 do not.
            Assert.Equal(3, period.GetRibbonPoints(RibbonName.Score));
            Assert.Equal(new[] { (int)RibbonName.Score }, period.HasBlue());
            Assert.Equal(5, period.Total);
            Assert.Equal(7, period.MissingRibbons().Count);

            Ribbons careerBlue = new Ribbons(0, 9999999);
            careerBlue.Score += 4;
            Assert.Equal(4, careerBlue.Score);
        }

        [Fact]
        public void StatsTextKeepsClearOfTheCareerAndGameSeparators()
        {
            Stats period = new Stats();
            period.Score = 120;
            period.Words = 7;
            period.BestWordScore = 33;
            period.BestWord = "quartz".ToCharArray();
            period.RibbonsEarned.MostWords = 3;

            string sv = period.ToSV();
            Assert.DoesNotContain("@", sv);
            Assert.DoesNotContain("(", sv);

            Stats back = new Stats();
            back.FromSV(sv);
            // Parsing the text and writing it again must give the same text, with the best word
            // and a ribbon count carried across.
            Assert.Equal(sv, back.ToSV());
            Assert.Equal("quartz", new string(back.BestWord));
            Assert.Equal(3, back.RibbonsEarned.MostWords);
        }
    }
}
