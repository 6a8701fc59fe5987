/*
 * Holds one racer's race results: lap times, finish time, remaining distance, placing, pickup
 * counts, score, coins, shots, hits and falls. UpdateFromPlayer fills these by copying them from
 * the avatar of an entry in GameData.Player.
 */
using System.Collections.Generic;

namespace LORDELIO
{
    public class RaceStatistics
    {
        /// <summary>
        /// Filled in lap order from the avatar's list. It is empty until UpdateFromPlayer runs.
        /// </summary>
        public List<double> lapFinishedTime;
        public double       finishedTime;
        public string       name = "";
        public float        distanceToGo;
        public int          placed;
        public int          boosterCollected;
        public int          primaryCollected;
        public int          secondaryCollected;
        public int          score;
        public int          coins;
        public int          shots;
        public int          hits;
        public int          falls;
        public RaceStatistics()
        {
            lapFinishedTime = new List<double>();
        }
        /// <summary>
        /// p indexes GameData.Player. Lap times are appended to the existing list, while every
        /// other field is overwritten. Calling this twice on one instance therefore holds the
        /// avatar's laps twice.
        /// </summary>
        public void UpdateFromPlayer(int p)
        {
            name = GameData.Player[p].Name;
            for (int i = 0; i < GameData.Player[p].avatar.lapFinishedTime.Count; i++)
            {
                lapFinishedTime.Add(GameData.Player[p].avatar.lapFinishedTime[i]);
            }
            finishedTime = GameData.Player[p].avatar.finishedTime;
            distanceToGo = GameData.Player[p].avatar.distanceToGo;
            // Takes the avatar's current place at the moment of the call.
            placed = GameData.Player[p].avatar.currentPlace;
            boosterCollected = GameData.Player[p].avatar.boosterCollected;
            primaryCollected = GameData.Player[p].avatar.primaryCollected;
            secondaryCollected = GameData.Player[p].avatar.secondaryCollected;
            score = GameData.Player[p].avatar.score;
            coins = GameData.Player[p].avatar.coins;
            shots = GameData.Player[p].avatar.shots;
            hits = GameData.Player[p].avatar.hits;
            falls = GameData.Player[p].avatar.falls;
        }
    }
}
