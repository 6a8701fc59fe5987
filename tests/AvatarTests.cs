/*
 * Plays real matches in the shared test game to check the avatar's jump and the word wave,
 * stepping frame by frame and reading the players' avatars between steps. Each test enters a match
 * with ToMatch and leaves through QuitMatch in a finally block, so a failing assert still returns
 * the game to the menu for the next test.
 */
using System;
using AvatarWrapper;
using LORDELIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class AvatarTests
    {
        [Fact]
        public void AJumpFollowsTheJumpLayersPercentageThroughToTheLanding()
        {
            TestGame game = TestGame.Instance;
            game.ToMatch();
            try
            {
                MyAvatar avatar = GameData.Player[0].avatar;
                // The starting height counts as the ice level, and top records the highest Y
                // reached during the jump.
                float ice = avatar.Position.Y, top = ice;
                game.Press(Keys.Enter);
                Assert.NotNull(avatar.MultiAnimationExists(MyAnimations.strJump));

                double last = 0;
                bool inAir = false;
                // On each frame while the jump layer exists, its percentage may not fall, and both
                // jumping and the peak height are recorded. The loop ends when the layer is
                // removed.
                game.Until(() =>
                {
                    var layer = avatar.MultiAnimationExists(MyAnimations.strJump);
                    if (layer == null)
                        return true;
                    double percent = layer.CurrentPercentage();
                    Assert.True(percent >= last, "the jump went back from " + last + " to " + percent);
                    last = percent;
                    inAir |= avatar.jumping;
                    top = Math.Max(top, avatar.Position.Y);
                    game.Step();
                    return false;
                }, 5);
                game.Step();

                Assert.True(last > 0.78, "the layer ended at " + last);
                Assert.True(inAir && top > ice, "the avatar did not leave the ice");
                Assert.False(avatar.jumping);
                // Exact equality: the landing must restore the starting height.
                Assert.Equal(ice, avatar.Position.Y);
            }
            finally
            {
                game.QuitMatch();
            }
        }

        // puts the victim's torso beside the owner's, just out of touch
        static void Beside(MyAvatar victim, MyAvatar owner)
        {
            // The target is offset along +X by both radii plus 0.05. For example, with the owner's
            // centre at X 0, both radii 0.3 and the victim's centre at X 2, the target is X 0.65
            // and Position.X moves by -1.35. Y is untouched, so a jumping victim stays in the air.
            Vector3 target = owner.Torso.Center + Vector3.UnitX * (owner.Torso.Radius + victim.Torso.Radius + 0.05f);
            victim.Position.X += target.X - victim.Torso.Center.X;
            victim.Position.Z += target.Z - victim.Torso.Center.Z;
            victim.Velocity = Vector3.Zero;
        }

        [Fact]
        public void AWaveKnocksDownAnOpponentInItsPathAndCountsTheKnockoutButNotOneInTheAir()
        {
            TestGame game = TestGame.Instance;
            game.ToMatch();
            try
            {
                MyAvatar owner = GameData.Player[1].avatar, victim = GameData.Player[0].avatar;
                GameStats stats = owner.GameStat;
                // The stats slot for the current round is curRound - 1, and knockouts is the
                // baseline that the asserts below compare against.
                int period = GameData.curRound - 1, knockouts = stats.Period[period].Knockouts;

                // in the air: the wave passes under
                game.Press(Keys.Enter);
                // Enter makes Player[0], the victim, jump, and the wave starts only once the
                // victim is in the air.
                game.Until(() => victim.jumping, 2);
                Beside(victim, owner);
                game.Step();
                owner.ExecuteWordWave(7f, 0.5f);
                game.Until(() => { Assert.False(victim.falling); return !victim.jumping; }, 3);
                Assert.Equal(knockouts, stats.Period[period].Knockouts);
                Assert.True(victim.lastWaveAvoided[1]);
                game.Until(() => !owner.wave.Active, 3);

                // on the ice: knocked down with no health left, a knockout for the owner
                game.Until(() => victim.MultiAnimationExists(MyAnimations.strJump) == null, 2);
                Beside(victim, owner);
                game.Step();
                owner.ExecuteWordWave(7f, 0.5f);
                // A hit on the ice means falling within a second, health at 0, and one knockout
                // added to the owner's period.
                game.Until(() => victim.falling, 1);
                Assert.Equal(0f, victim.health);
                Assert.False(victim.lastWaveAvoided[1]);
                Assert.Equal(knockouts + 1, stats.Period[period].Knockouts);

                // a wave whose time is up is over, however long it is updated
                game.Until(() => !owner.aim.Visible, 3);
                // A new wave, run through 2.5 s of frames and then one direct Update(1) call, must
                // be inactive.
                owner.wave.StartWave(owner.Torso.Center, 3.5f, 0.5f);
                game.Seconds(2.5);
                owner.wave.Update(1);
                Assert.False(owner.wave.Active);
            }
            finally
            {
                game.QuitMatch();
            }
        }
    }
}
