using System.Collections.Generic;
using FlatRedBall;


namespace LORDELIO
{
	/// <summary>
	/// Settings for one race. SetupCurrentRace copies them into the static Race state.
	/// </summary>
	public class RaceInformation
	{
		public Venue venue = Venue.Matterhorn;
		public TrackDirection direction = TrackDirection.Normal;
		public int laps = 3;
		public string name = "";
		public int boostersPerLap = 1;
		public int primaryAmmoPerLap = 1;
		public int secondaryAmmoPerLap = 0;
		public int NumberOfPowerUps = 64;
		public float boosterPercent = 0.5f;
		public float primaryAmmoPercent = 0.2f;
		public float coinsPercent = 0.2f;
		public float secondaryAmmoPercent = 0.1f;
		public int NumberOfObstructions = 0;
		public int trackNumber = -1;

		// total distance of the track
		public float distance;

		public List<RaceStatistics> PlayerStats;

		public RaceInformation()
		{

		}

		public void SetupCurrentRace()
		{
			// starts a new race

			Race.Initialize(name, trackNumber, venue, direction, laps);
			Race.boosterPercent = boosterPercent;
			Race.boostersPerLap = boostersPerLap;
			Race.coinsPercent = coinsPercent;
			Race.NumberOfObstructions = NumberOfObstructions;
			Race.NumberOfPowerUps = NumberOfPowerUps;
			Race.primaryAmmoPercent = primaryAmmoPercent;
			Race.primaryAmmoPerLap = primaryAmmoPerLap;
			Race.secondaryAmmoPercent = secondaryAmmoPercent;
			Race.secondaryAmmoPerLap = secondaryAmmoPerLap;

			// One stats entry per player. UpdatePlayerStats indexes 0 to numPlayers - 1, so
			// numPlayers must not grow after setup.
			PlayerStats = new List<RaceStatistics>(GameData.numPlayers);
			for (int i = 0; i < GameData.numPlayers; i++)
			{
				PlayerStats.Add(new RaceStatistics());
			}
		}

		public void UpdatePlayerStats()
		{
			for(int i = 0; i < GameData.numPlayers; i++)
			{
				PlayerStats[i].UpdateFromPlayer(i);
			}
		}

	}

	public class Competition
	{
		public static List<RaceInformation> RaceInfo;
		public static string Name = "Grand Prix Championship";
		public static int curRace = 0;
		public static int numRaces = 0;

		public static void Initialize()
		{
			RaceInfo = new List<RaceInformation>();
		}

		public static void UpdateStatistics()
		{
			// curRace must be a valid index into RaceInfo.
			RaceInfo[curRace].UpdatePlayerStats();
		}
		public static void MakeRandomPractice(Ranking difficulty)
		{
			Name = "Practice";
			RaceInfo = new List<RaceInformation>();
			curRace = 0;
			numRaces = 1;
			RaceInfo.Add(new RaceInformation());
			RaceInfo[0].laps = 3;

            // Rounds difficulty / 3. Difficulty 4 gives 1.33, which rounds to 1, and 5 gives 1.67,
            // which rounds to 2.
            int ammoSum = (int)System.Math.Round(((int)difficulty / 3.0f));

            for (int i = 0; i < 1; i++)
            {
                RaceInfo[i].boostersPerLap = ammoSum;
                RaceInfo[i].primaryAmmoPerLap = 0;
                RaceInfo[i].secondaryAmmoPerLap = 0;

                // Next(5, 10) returns 5 to 9. At difficulty 2 that gives 60 to 68 power-ups.
                RaceInfo[i].NumberOfPowerUps = 50 + (FlatRedBallServices.Random.Next(5, 10) * (int)difficulty);
                // The four percentages always sum to 1. At difficulty 0, booster is 0.35, primary
                // is 0.65 * 0.35 = 0.2275, secondary is 0.4225 * 0.35 = 0.1479, and coins takes
                // the remaining 0.2746.
                RaceInfo[i].boosterPercent = 0.35f + (((int)difficulty) * 0.04f);

                // reset to 1
                float rest = 1 - RaceInfo[i].boosterPercent;
                RaceInfo[i].primaryAmmoPercent = rest * RaceInfo[i].boosterPercent;
                // reset to 1
                rest -= RaceInfo[i].primaryAmmoPercent;
                RaceInfo[i].secondaryAmmoPercent = rest * RaceInfo[i].boosterPercent;
                // reset to 1
                rest -= RaceInfo[i].secondaryAmmoPercent;
                RaceInfo[i].coinsPercent = rest;

                RaceInfo[i].name = "Get Ready to SPELL";
                RaceInfo[i].venue = Venue.Matterhorn;
                RaceInfo[i].trackNumber = 0;

                RaceInfo[i].direction = TrackDirection.Normal;

            }
		}

		public static void MakeRandomCompetition(int numberOfRaces, Ranking difficulty, Venue venue, int minLaps, int maxLaps)
		{
			Name = "Grand Prix Championship";
			RaceInfo = new List<RaceInformation>();
			curRace = 0;
			numRaces = numberOfRaces;
			for (int i = 0; i < numberOfRaces; i++)
			{
				RaceInfo.Add(new RaceInformation());
				if (maxLaps > minLaps)
				{
					// Next's upper bound is exclusive, so the +1 makes maxLaps reachable.
					RaceInfo[i].laps = FlatRedBallServices.Random.Next(minLaps, maxLaps + 1);
				}
				else
				{
					RaceInfo[i].laps = minLaps;
				}

				int ammoSum = (int)System.Math.Round(((int)difficulty / 3.0f));

				RaceInfo[i].boostersPerLap = ammoSum;
				RaceInfo[i].primaryAmmoPerLap = ammoSum;
				RaceInfo[i].secondaryAmmoPerLap = 0;

				RaceInfo[i].NumberOfPowerUps = 50 + (FlatRedBallServices.Random.Next(5, 10) * (int)difficulty);
				RaceInfo[i].boosterPercent = 0.35f + (((int)difficulty) * 0.04f);

				// reset to 1
				float rest = 1 - RaceInfo[i].boosterPercent;
				RaceInfo[i].primaryAmmoPercent = rest * RaceInfo[i].boosterPercent;
				// reset to 1
				rest -= RaceInfo[i].primaryAmmoPercent;
				RaceInfo[i].secondaryAmmoPercent = rest * RaceInfo[i].boosterPercent;
				// reset to 1
				rest -= RaceInfo[i].secondaryAmmoPercent;
				RaceInfo[i].coinsPercent = rest;


				// Random venues alternate: even races are Matterhorn and odd races are Fiji.
				if (venue == Venue.Random)
				{
					if (i % 2 == 0)
					{
						RaceInfo[i].venue = Venue.Matterhorn;
					}
					else
					{
						RaceInfo[i].venue = Venue.Fiji;
					}
				}
				else
				{
					RaceInfo[i].venue = venue;
				}

				// the first race will be one of the original 7 to weed new folks into the awesomeness
				if (GameData.IsTrialMode)
				{
					// this would be the context of a demo at launch (which we currently don't plan)
					if (i == 0) // put one on the first race...
					{
                        RaceInfo[i].trackNumber = 1;
                        RaceInfo[i].direction = TrackDirection.Normal;
					}
					else
					{
						// all of them on the last race...
                        RaceInfo[i].trackNumber = 10;
                        RaceInfo[i].direction = TrackDirection.Normal;
					}
				}
				else if (i == 0)
				{
					// for regular practices only put one on the first race...
					// (so most players will see the original 7 the first time through...)
					// ideally this should depend on whether a player is new or repetitive
					// or if they opted into finding out more (first quest, then unknown)
					RaceInfo[i].trackNumber = FlatRedBallServices.Random.Next(1, TrackSet.customList.Count);
					RaceInfo[i].direction = (TrackDirection)FlatRedBallServices.Random.Next(1, 9);
				}
				else
				{
					// mix-up all of the rest...
					bool same = true;
					// Rerolls until the pick passes. If the races fit in half the tracks, any
					// repeated track is rejected. Otherwise a repeat is allowed only when the
					// direction values differ by 4 or more.
					while (same)
					{
						RaceInfo[i].trackNumber = FlatRedBallServices.Random.Next(1, TrackSet.customList.Count);
						RaceInfo[i].direction = (TrackDirection)FlatRedBallServices.Random.Next(1, 9);
						// check to see if an earlier track is the same
						same = false;
						for (int j = 0; j < i; j++)
						{
							if (RaceInfo[i].trackNumber == RaceInfo[j].trackNumber)
							{
								// stop looking for repeats when the number of tracks is at least half filled
								if (numberOfRaces <= TrackSet.customList.Count / 2)
								{
									same = true;
								}
								else if (System.Math.Abs(((int)(RaceInfo[i].direction)) - ((int)(RaceInfo[j].direction))) < 4)
								{
									same = true; // preferrably they won't run two SAME tracks in the same competition...if the same number of races^
								}
							}

						}
					}
				}

				// The name is "#", the 1-based race number and the track name, for example "#2: "
				// plus the name.
				RaceInfo[i].name = "#" + (i + 1) + ": " + TrackSet.customList[RaceInfo[i].trackNumber].Name;
			}
		}
	}
}
