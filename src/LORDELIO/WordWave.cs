/*
 * A wave is a ring on the ice whose radius grows at a fixed speed from the StartWave call until
 * its end time. Each Update checks every player except the owner and hits any whose torso sphere
 * the front has crossed since the last call. For each knockout it credits the owner with stats and
 * awards. InDanger predicts whether a moving sphere will meet the front soon. Distances ignore
 * height.
 */
using System;
using FlatRedBall;
using Microsoft.Xna.Framework;

namespace LORDELIO
{
    // a word wave: a ring spreading over the ice from where it was launched;
    // it knocks down every opponent on the ice whose torso its front reaches
    public class WordWave : PositionedObject
    {
        public bool Active = false;

        private Vector3 center;
        private float startRadius;
        private float speed;
        private double startTime;
        private double endTime;
        private float lastRadius;
        /// <summary>
        /// One flag per player slot, so each player is hit at most once per wave; StartWave clears
        /// them.
        /// </summary>
        private bool[] hit = new bool[4];
        private int knockouts = 0;

        public WordWave(Vector3 position, Matrix rotation, float scale, float radius)
        {
            Position = position;
            RotationMatrix = rotation;
            startRadius = radius;
        }

        private float Radius
        {
            // Example: a start radius of 1 and a speed of 4 give a radius of 3 at 0.5 s after
            // StartWave.
            get { return startRadius + speed * (float)(TimeManager.CurrentTime - startTime); }
        }

        public void StartWave(Vector3 position, float speed, float decrease)
        {
            center = position;
            this.speed = speed;
            startTime = TimeManager.CurrentTime;
            // Example: a decrease of 0.5 makes the wave last 2 s.
            endTime = startTime + 1 / decrease; // the owner's aim fades at this rate
            lastRadius = startRadius;
            for (int i = 0; i < hit.Length; i++)
                hit[i] = false;
            knockouts = 0;
            Active = true;
        }

        public void Update(int owner)
        {
            if (!Active)
                return;

            float radius = Radius;
            for (int i = 0; i < GameData.Player.Count; i++)
            {
                AvatarWrapper.MyAvatar avatar = GameData.Player[i].avatar;
                if (i == owner || hit[i] || avatar.jumping) // a jump rides over the wave
                    continue;

                // did the front pass over the torso since the last update?
                float distance = FlatDistance(avatar.Torso.Center);
                // A torso is hit when it overlaps the band from lastRadius to radius. With 3 and
                // 4, a torso 4.3 away with a radius of 0.5 reaches in to 3.8 and is hit.
                if (distance + avatar.Torso.Radius < lastRadius || distance - avatar.Torso.Radius > radius)
                    continue;

                // The player is marked before HitByWordWave, so a player the wave touches but does
                // not knock down is not tested again.
                hit[i] = true;
                avatar.lastWaveAvoided[owner] = false;
                avatar.RideAll[GameData.curRound - 1] = false;
                avatar.wavesRiddenInARow = 0;
                if (avatar.HitByWordWave(owner))
                {
                    knockouts++;
                    GameData.Player[owner].avatar.GameStat.Period[GameData.curRound - 1].Knockouts += 1;
                    // The award follows this wave's knockout count: first, second or third.
                    if (knockouts == 1)
                        GiveAward(owner, Award.KnockEmOut);
                    else if (knockouts == 2)
                        GiveAward(owner, Award.DoubleKnockOut);
                    else if (knockouts == 3)
                        GiveAward(owner, Award.AllKnockedOut);
                }
            }
            lastRadius = radius;
            if (TimeManager.CurrentTime >= endTime) // the front has spread as far as it goes
                Active = false;
        }

        // will the front reach a sphere moving at velocity (per second) within threshold seconds?
        public bool InDanger(Vector3 center, Vector3 velocity, float radius, float threshold)
        {
            if (!Active)
                return false;

            // Looks ahead no further than the wave's remaining life, and never backwards.
            float seconds = Math.Min(threshold, (float)(endTime - TimeManager.CurrentTime));
            if (seconds < 0)
                seconds = 0;
            float now = FlatDistance(center) - Radius;
            float later = FlatDistance(center + velocity * seconds) - (Radius + speed * seconds);
            // now and later are the sphere's signed distances outside the front. A hit is
            // predicted when their range comes within radius of zero; for example, 0.8 now and
            // -1.2 later, with a radius of 0.5, predict a hit.
            return Math.Min(now, later) <= radius && Math.Max(now, later) >= -radius;
        }

        public void Reset()
        {
            Active = false;
        }

        public void Destroy()
        {
            Reset();
        }

        private float FlatDistance(Vector3 position)
        {
            return new Vector2(position.X - center.X, position.Z - center.Z).Length();
        }

        private void GiveAward(int p, Award award)
        {
            // Only a newly earned award is queued on the HUD and adds experience.
            if (GameData.Player[p].avatar.Awarded.SetAward(award, true))
            {
                HUD.individual[p].AddToAwardQueue(award);
                GameData.Player[p].avatar.GameStat.AddToExperienceForAward(GameData.Player[p].Level,
                    GameData.Player[p].Experience, GameData.curRound - 1);
            }
        }
    }
}
