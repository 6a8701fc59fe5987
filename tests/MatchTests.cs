/*
 * Plays matches on the shared TestGame and checks the game's rules by reading its state, some of
 * it from private fields through reflection. PickUp empties the human's rack, then moves one
 * enabled letter cube at a time onto the avatar and steps one frame so the game picks it up. Rack
 * reads the rack back from the HUD, and Period reads the current round's stats. A test usually
 * calls ToMatch, picks up letters, presses L, L, Z to submit, then checks the score, rack and
 * counters. The game stays alive between tests, so Dispose brings it back to the menu after each
 * one.
 */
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
        /// <summary>
        /// The same TestGame instance every test class uses, so screens, players and stats carry
        /// over from test to test.
        /// </summary>
        readonly TestGame game = TestGame.Instance;

        // leaves no match running: Start opens the Stats dialog, B there is Quit Match
        public void Dispose()
        {
            // Nothing is done unless a test left a match on the rink screen.
            if (!TestGame.On<RinkScreen>()) return;
            game.Until(() =>
            {
                // One key per pass: an open dialog is closed with Escape, and a running race is
                // paused with P so the next pass finds the Stats dialog. A finished race with no
                // dialog up gets no key and waits for the game to move on.
                if (DialogScreen.isUp) game.Press(Keys.Escape);
                else if (Race.startedRace && !Race.raceFinished) game.Press(Keys.P);
                return TestGame.On<gcMenuScreen>();
            }, 60);
        }

        // the letters in the human's rack, as the HUD shows them
        static string Rack()
        {
            // Rack reads two private fields that are both named Letters: the PlayerLetters on the
            // human's IndividualHUD, then that object's sprite array.
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic;
            PlayerLetters rack = (PlayerLetters)typeof(IndividualHUD).GetField("Letters", any).GetValue(HUD.individual[0]);
            FlatRedBall.Sprite[] shown = (FlatRedBall.Sprite[])typeof(PlayerLetters).GetField("Letters", any).GetValue(rack);
            int[] codes = (int[])typeof(PlayerLetters).GetField("LetterNumbers", any).GetValue(rack);
            // The rack has seven fixed slots, and only visible ones count, so a slot emptied by a
            // lost letter is skipped. For example, with sprites x, q, z where z is hidden, the
            // result is "xq".
            return new string(Enumerable.Range(0, 7).Where(i => shown[i].Visible).Select(i => (char)codes[i]).ToArray());
        }

        // with an empty rack, the human skates over letter cubes showing these letters, one a frame
        void PickUp(string letters)
        {
            MyAvatar me = GameData.Player[0].avatar;
            // Waits until there are enough enabled cubes, so the First call in the loop always
            // finds one.
            game.Until(() => LetterPool.Letters.Count(l => l.Enabled) >= letters.Length, 10);
            // Empties the rack, so Rack afterwards returns exactly the letters picked up, in
            // order.
            HUD.individual[0].LoseLetter(true);
            foreach (char c in letters)
            {
                // A picked-up cube turns disabled, which is what the assert below checks, so each
                // pass takes a different cube.
                Letter cube = LetterPool.Letters.First(l => l.Enabled);
                cube.UpdateTexture(c);
                // Placing the cube on the centre of the avatar's bounding sphere makes them
                // overlap, and one Step lets the game register the pickup.
                cube.Center = me.boundingSphere.Center;
                game.Step();
                Assert.False(cube.Enabled);
            }
        }

        /// <summary>
        /// curRound counts from 1 but Period is indexed from 0, so round 1 reads Period[0]. Player
        /// 0 is the human and players 1 to 3 are AI.
        /// </summary>
        static Stats Period(int player)
        {
            return GameData.Player[player].avatar.GameStat.Period[GameData.curRound - 1];
        }

        [Fact]
        public void AMatchRunsItsThreePeriodsBackToTheMenuAndCountsInTheHumansCareerWithoutSavingInTrial()
        {
            // The high-score file's bytes, or null if the file is absent, are kept so the end of
            // the test can show that the match wrote nothing.
            string file = Highscores2.Storage.FilePath;
            byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            game.ToMenu();
            string human = GameData.Player[0].Name;
            // Career totals before the match; the human submits exactly one word, "cat", so words
            // must rise by one.
            int games = Statistics.GetCareer(human).TotalGames, words = Statistics.GetCareer(human).Totals.Words;

            game.ToMatch();
            PickUp("cat");
            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);
            int ribbonDialogs = 0, aiWords = 0;
            // A longer frame (0.1 s instead of the 1/30 s restored in finally) lets three periods
            // pass in fewer steps. The finally block restores it even when Until fails.
            TestGame.Frame = 0.1;
            try
            {
                game.Until(() =>
                {
                    // Each Ribbon dialog ends a period. At that moment Period(p) still holds the
                    // period just ended, so the AI words of players 1 to 3 are added up before
                    // Enter closes the dialog.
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

            // Three Ribbon dialogs means three periods, and the loop only ends once the match has
            // gone back to the menu.
            Assert.Equal(3, ribbonDialogs);
            Assert.True(aiWords > 0);
            Assert.Equal(games + 1, Statistics.GetCareer(human).TotalGames);
            Assert.Equal(words + 1, Statistics.GetCareer(human).Totals.Words);
            // in trial nothing is saved, so the high scores the menu reloads are those of the untouched file
            Assert.True(Guide.IsTrialMode);
            // Equal compares the bytes. If the file did not exist before and still doesn't, both
            // sides are null.
            Assert.Equal(before, File.Exists(file) ? File.ReadAllBytes(file) : null);
        }

        /// <summary>
        /// After a valid submit, the rack empties, the human's period score goes up, and the
        /// avatar's wave turns active.
        /// </summary>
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

        /// <summary>
        /// "xqz" is not a word. The same L, L, Z that submits "cat" leaves z highlighted here, so z
        /// is lost, "xq" stays, and the score is unchanged.
        /// </summary>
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

        /// <summary>
        /// P pauses into the Stats dialog. curRaceTime is the time left, so it must stay fixed for
        /// two paused seconds and then drop once Enter has resumed the match.
        /// </summary>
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

        [Fact]
        public void TheDrawGivesEveryKindOfCube()
        {
            // The draw is seeded with 1 so it repeats from run to run. The old Random is put back
            // in finally, so later tests keep their own sequence.
            Random played = FlatRedBall.FlatRedBallServices.Random;
            FlatRedBall.FlatRedBallServices.Random = new Random(1);
            try
            {
                var drawn = new System.Collections.Generic.HashSet<char>();
                // 20000 draws with seed 1 must include all 26 letters and each of the codes 0 to
                // 4, which stand for cubes that are not letters.
                for (int i = 0; i < 20000; i++)
                    drawn.Add(Letter.GetFromFrequency());
                for (char c = 'a'; c <= 'z'; c++)
                    Assert.Contains(c, drawn);
                for (char code = '\0'; code <= '\u0004'; code++)
                    Assert.Contains(code, drawn);
            }
            finally
            {
                FlatRedBall.FlatRedBallServices.Random = played;
            }
        }

        /// <summary>
        /// A cube given code 2 is picked up on top of "cat". It adds one secondary ammo and one to
        /// the period's letter count, and it leaves the rack as "cat".
        /// </summary>
        [Fact]
        public void AQuestionCubeOfCodeTwoGivesAnX3ThatTheNextWordSpendsForPlusTwo()
        {
            game.ToMatch();
            MyAvatar me = GameData.Player[0].avatar;
            PickUp("cat");
            int letters = Period(0).Letters, score = Period(0).Score;
            Letter cube = LetterPool.Letters.First(l => l.Enabled);
            cube.UpdateTexture(2);
            cube.Center = me.boundingSphere.Center;
            game.Step();

            Assert.False(cube.Enabled);
            Assert.Equal(1, me.secondaryAmmo);
            Assert.Equal(letters + 1, Period(0).Letters);
            Assert.Equal("cat", Rack());

            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);
            Assert.Equal(score + 4 * 3, Period(0).Score);   // c+a+t with c's bonus is 4; x1, +2 for the x3
            // The submitted word spends the ammo, so it goes back to 0.
            Assert.Equal(0, me.secondaryAmmo);
        }

        /// <summary>
        /// The first "cat" starts the word timer. "dog" follows a few frames later, well inside 5
        /// s, so it scores 6 × 5 = 30.
        /// </summary>
        [Fact]
        public void AWordWithin5SecondsOfTheLastScoresX5AndWithin10SecondsX3()
        {
            game.ToMatch();
            PickUp("cat");
            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);

            int score = Period(0).Score;
            PickUp("dog");
            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);
            Assert.Equal(score + 6 * 5, Period(0).Score);   // d+o+g with the bonuses of d and g is 6

            // Six seconds plus a few frames after "dog" is past 5 s but under 10 s, so the next
            // "cat" gets x3: 4 × 3 = 12.
            game.Seconds(6);
            score = Period(0).Score;
            PickUp("cat");
            game.Press(Keys.L);
            game.Press(Keys.L);
            game.Press(Keys.Z);
            Assert.Equal(score + 4 * 3, Period(0).Score);
        }

        [Fact]
        public void AJumpTurnedOnceRoundWithTheStickLandsGradedAndCountsATwirl()
        {
            game.ToMatch();
            MyAvatar me = GameData.Player[0].avatar;
            int twirls = Period(0).Twirls;
            // held is the set of keys the game sees as held down on each step. It is cleared in
            // finally so no key stays pressed into later tests.
            var held = TestGame.held;
            Keys[] round = { Keys.Right, Keys.Down, Keys.Left, Keys.Up };
            try
            {
                held.Add(Keys.Right);   // along the rink, to speed: the spin the stick builds in the air grows with it
                game.Seconds(3);
                held.Add(Keys.Enter);   // A holds the hang up (Jump + Endurance seconds); let go before landing, or fall
                // release is the frame 0.2 s before the hang ends. start is set so that full
                // 24-frame turns of the stick (four quarters of 6 frames) end exactly at release −
                // 6, with Right held before and after. For example, release 60 gives start (60 −
                // 6) % 24 = 6, so frames 6 to 53 make two turns and frame 54 on is Right.
                int release = (int)((me.Jump + me.Endurance - 0.2) / TestGame.Frame), start = (release - 6) % 24;
                // The loop runs at least once and stops when the landing has been recorded. It
                // fails if that takes 120 frames or more.
                for (int f = 0; f == 0 || !me.jumpRecorded; f++)
                {
                    Assert.True(f < 120);
                    // the stick rolls round, a quarter in 6 frames, and is back right, the way the skater took off, for the landing
                    held.ExceptWith(round);
                    held.Add(f < start || f >= release - 6 ? Keys.Right : round[(f - start) / 6 % 4]);
                    if (f == release) held.Remove(Keys.Enter);
                    game.Step();
                }
            }
            finally { held.Clear(); }

            // One turn counts as one twirl, and the landing grade text must be one of the three
            // shown grades.
            Assert.Equal(twirls + 1, Period(0).Twirls);
            Assert.True(me.text.Visible);
            Assert.Contains(me.text.DisplayText, new[] { Strings.perfect, Strings.great, Strings.good });
        }
    }
}
