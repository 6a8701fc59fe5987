/*
 * Tracks what lies within one stretch of track, given as an inclusive range of track point
 * indices. It records which players' avatars and teammates are in the stretch, stored as indices
 * into GameData.Player, and which power-ups sit on it. Placement helpers keep new power-ups from
 * overlapping existing ones. CheckCollision tests each avatar in the sector against its enabled
 * power-ups, plays pickup sounds, hands the power-up to the avatar and disables it.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using Microsoft.Xna.Framework;

namespace LORDELIO
{
    public class TrackSector
    {
        private double lastTimeChecked;
        private int start;
        private int finish;
        private List<PowerUp> powerUp;
        private List<int> PlayerAvatar; //player num
        private List<int> PlayerTeammate; //player num

        public TrackSector() { }
        
        /// <summary>
        /// The other methods use the three lists this constructor creates; the capacities are
        /// starting sizes, not limits.
        /// </summary>
        public TrackSector(int Start, int Finish)
        {
            start = Start;
            finish = Finish;
            powerUp = new List<PowerUp>(16);
            PlayerAvatar = new List<int>(8);
            PlayerTeammate = new List<int>(8);
        }

        /// <summary>
        /// Only a point exactly at the sector's last index is moved, two indices back; every other
        /// index is returned as given.
        /// </summary>
        public int AdjustForTooCloseToEdge(int point)
        {
            if (point == finish)
                point -= 2; //move back by two so power up isn't off track.

            return point;
        }


        /// <summary>
        /// Both ends are inclusive, so a sector from 10 to 20 contains 11 points.
        /// </summary>
        public bool IsInSector(int trackPoint)
        {
            if (trackPoint >= start && trackPoint <= finish)
                return true;

            return false;
        }

        /// <summary>
        /// A player is listed once; a repeated add leaves the list unchanged.
        /// </summary>
        public void AddAvatarToSector(int pNum)
        {
            if(!PlayerAvatar.Contains(pNum))
                PlayerAvatar.Add(pNum);
        }

        public void AddTeammateToSector(int pNum)
        {
            if (!PlayerTeammate.Contains(pNum))
                PlayerTeammate.Add(pNum);
        }

        /// <summary>
        /// Returns false when the power-up is already held or when it collides with any held
        /// power-up's bounding sphere. Otherwise it adds the power-up and returns true, so the
        /// first power-up is always accepted.
        /// </summary>
        public bool AddPowerUpToSector(PowerUp pUp)
        {
            if (!powerUp.Contains(pUp))
            {
                if (powerUp.Count > 0)
                {
                    for (int i = 0; i < powerUp.Count; i++)
                    {
                        if (pUp.CollidesWith(powerUp[i].bSphere))
                        {
                            return false;
                        }
                    }
                    powerUp.Add(pUp);
                    return true;
                }

                powerUp.Add(pUp);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Track power ups don't spawn on top of each other
        /// </summary>
        /// <param name="pos">Position</param>
        /// <param name="radius">Radius from center</param>
        public bool CollidesWithAnyPowerUp(Vector3 pos, float radius)
        {
            if(powerUp.Count > 0)
            {
                for(int i = 0; i < powerUp.Count; i++)
                {
                    // The test radius is widened by half, so a radius of 2 is checked as 3.
                    if (powerUp[i].CollidesWith(pos, radius * 1.5f))
                        return true;
                }
                return false;
            }
            return false;
        }

        public void RemoveAvatarFromSector(int pNum)
        {
            PlayerAvatar.Remove(pNum);
        }

        public void RemoveTeammateFromSector(int pNum)
        {
            PlayerTeammate.Remove(pNum);
        }

        public void RemovePowerUpFromSector(PowerUp pUp)
        {
            powerUp.Remove(pUp);
        }

        public void CheckCollision()
        {
            // Work runs only when the current time, rounded to two decimals, differs from the last
            // check's rounded time. Repeat calls within the same hundredth only update
            // lastTimeChecked.
            if(Math.Round(TimeManager.CurrentTime,2) !=  Math.Round(lastTimeChecked,2))
            {
               PowerUpType newPowerUp = PowerUpType.Random;

                if (TimeManager.CurrentTime > lastTimeChecked + .02)
                    lastTimeChecked = TimeManager.CurrentTime - .02;

                if (PlayerAvatar.Count > 0)
                {
                    for (int p = 0; p < PlayerAvatar.Count; p++)
                    {
                        int pNum = PlayerAvatar[p];

                        // No pickups happen once the race or this player has finished.
                        if (!Race.raceFinished && !GameData.Player[pNum].avatar.finished)
                        {
                            // On track number 0 only non-AI players collect power-ups; on every
                            // other track AI players collect them too.
                            if (Race.trackNumber != 0 || (GameData.Player[pNum].playerType != PlayerType.AI))
                            {
                                for (int i = 0; i < powerUp.Count; i++)
                                {
                                    if (powerUp[i].Enabled)
                                    {
                                        if (powerUp[i].CollidesWith(GameData.Player[pNum].avatar.boundingSphere))
                                        {
                                            // Sounds play only for non-AI players when the volume
                                            // is above zero, and only for the four listed types.
                                            if (GameData.SoundVolume > 0 && GameData.Player[pNum].playerType != PlayerType.AI)
                                            {
                                                switch (powerUp[i].type)
                                                {
                                                    case PowerUpType.Boost:
                                                        GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.pickupBooster);
                                                        break;
                                                    case PowerUpType.Coin:
                                                        GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.pickupCoin);
                                                        break;
                                                    case PowerUpType.PrimaryAmmo:
                                                        GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.pickupPrimary);
                                                        break;
                                                    case PowerUpType.SecondaryAmmo:
                                                        GameData.Player[pNum].avatar.MySounds.Play(PlayerSounds.pickupSecondary);
                                                        break;
                                                }
                                            }

                                            // CollectedPowerUp returns a type, and when it differs
                                            // from the one collected, the pickup's texture
                                            // switches to it. In either case the power-up is
                                            // disabled, so later checks skip it.
                                            newPowerUp = GameData.Player[pNum].avatar.CollectedPowerUp(powerUp[i].type);
                                            if (newPowerUp != powerUp[i].type)
                                            {
                                                powerUp[i].UpdateTexture(newPowerUp, false);
                                            }
                                            powerUp[i].Enabled = false;
                                        }
                                    }
                                }
                            }
                        }
                   
                    }
                }
            }
            lastTimeChecked = TimeManager.CurrentTime;
        }
    }
}
