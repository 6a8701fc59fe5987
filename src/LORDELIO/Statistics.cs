/*
 * Keeps each player's career totals and a list of per-game high scores in memory, and moves them
 * to and from a highscore storage service as text records. Careers are stored under the "Career"
 * game type and games under "Score". Each record is encoded by its own ToSV and decoded by FromSV,
 * using a marker prefix and a separator character. After a game, UpdateStatistics folds the game
 * into the career and queues the career and the new high-score position; SaveStatistics later
 * writes everything queued and starts the save. When storage is unavailable the game is kept in
 * UnsavedToAdd and replayed into the career at the next load, and because every list and flag in
 * Statistics is static, each load replaces the shared contents wholesale.
 */
using System;
using System.Collections.Generic;

namespace LORDELIO
{
	public class Statistics
	{

		/// <summary>
		/// Kept sorted by gamertag after every load or insert; GetCareer and UpdateStatistics
		/// search it linearly by exact gamertag match.
		/// </summary>
		public static List<Career> Careers = new List<Career>();
		/// <summary>
		/// Loaded from the "Score" records; entries appended by UpdateStatistics are referenced by
		/// position from highscoreToSave until they are saved.
		/// </summary>
		public static List<GameStats> HighScores = new List<GameStats>();
		/// <summary>
		/// Games finished while storage could not be written; LoadUnsavedStats replays and removes
		/// them once storage is usable.
		/// </summary>
		public static List<UnsavedStats> UnsavedToAdd = new List<UnsavedStats>();

		/// <summary>
		/// Set by every UpdateStatistics call and consumed by ReloadHighScoresIfNeeded.
		/// </summary>
		private static bool _HighscoresIsDirty = false;
		/// <summary>
		/// Careers touched since the last save; a career updated twice appears twice. Cleared by
		/// SaveStatistics whatever the outcome.
		/// </summary>
		private static List<Career> careerToSave = new List<Career>();
		/// <summary>
		/// Positions in HighScores of games still to be written, so reloading or re-sorting
		/// HighScores before SaveStatistics changes which games these refer to.
		/// </summary>
		private static List<int> highscoreToSave = new List<int>();

		/// <summary>
		/// Becomes true on the first load done while storage is safe; until then GetCareer attempts
		/// a load on each call.
		/// </summary>
		private static bool _gotFromStorage = false;
		public static bool RetrievedFromStorage { get { return _gotFromStorage; } }
		
		public Statistics()
		{
        }



		
		/// <summary>
		/// Loads careers before high scores and unsaved stats, because the replay in
		/// LoadUnsavedStats adds to the loaded careers and appends to the freshly loaded
		/// HighScores. When storage is not safe nothing happens and the flag stays false.
		/// </summary>
		public static void LoadStatistics()
		{
			if(Highscores2.Storage.Instance.SafeToLoadOrSave)
			{
				LoadCareers();
				LoadHighscores();

				LoadUnsavedStats();

				_gotFromStorage = true;
			}
		}

		public static void LoadCareers()
		{
			if(Highscores2.Storage.Instance.SafeToLoadOrSave)
			{
				Highscores2.Highscore[] highscores;

				// Fetches up to 300 records of the "Career" game type; each record's note holds
				// the text written by Career.ToSV.
				highscores = Highscores2.Storage.Instance.QueryHighscores(null,
										"Career",
										null, // top
										null, // player score count
										300); // max scores

				// The list is replaced, not merged, so in-memory career changes not yet saved are
				// dropped here.
				Careers.Clear();

				for(int i=0; i < highscores.Length; i++)
				{
					Career stats = new Career();

					stats.gamertag = highscores[i].Gamertag;
					// FromSV also reads the gamertag from the note, overwriting the record's
					// gamertag when the note parses.
					stats.FromSV(highscores[i].Note);

					Careers.Add(stats);
				}

				SortCareers();
			}
		}

		public static void SortCareers()
		{
			if(Careers.Count > 1)
			{
				// Orders by gamertag with String.CompareTo, which compares using the current
				// culture.
				Careers.Sort(delegate(Career c1, Career c2)
						{ return c1.gamertag.CompareTo(c2.gamertag); });
			}
		}
		
		public static void LoadHighscores()
		{
			if(Highscores2.Storage.Instance.SafeToLoadOrSave)
			{
				Highscores2.Highscore[] highscores;

				// Fetches up to 100 "Score" records; the list keeps the order the query returns,
				// as no sort runs on this path.
				highscores = Highscores2.Storage.Instance.QueryHighscores(null,
										"Score",
										null, // top
										null, // player score count
										100); // max scores

				HighScores.Clear();

				for(int i=0; i < highscores.Length; i++)
				{
					GameStats stats = new GameStats();

					stats.timestamp = highscores[i].Date;
					// GameStats.ToSV does not store the gamertag, so it comes from the record;
					// FromSV then overwrites the timestamp with the value in the note when that
					// parses.
					stats.gamertag = highscores[i].Gamertag;
					stats.FromSV(highscores[i].Note);

					HighScores.Add(stats);
				}
			}
			else
			{
				// When storage cannot be read, the current list is kept and only re-sorted.
				SortHighScores();
			}
		}

		public static void SortHighScores()
		{
			if(HighScores != null)
			{
				if(HighScores.Count > 1)
				{
					// Sorts by score descending and, for equal scores, earlier timestamp first: 50
					// at t2, 80, and 50 at t1 (t1 earlier) order as 80, 50 at t1, 50 at t2.
					HighScores.Sort(delegate(GameStats h1, GameStats h2)
							{ if(h2.Score == h1.Score)
								return h1.timestamp.CompareTo(h2.timestamp);
								return h2.Score.CompareTo(h1.Score); });
				}
			}
		}

		public static void ReloadHighScoresIfNeeded()
		{
			if(_HighscoresIsDirty)
			{
				// The flag is cleared before reloading, so a reload that finds storage unsafe only
				// re-sorts and is not retried on the next call.
				_HighscoresIsDirty = false;
				LoadHighscores();
			}
		}

		public static void LoadUnsavedStats()
		{
			if(Highscores2.Storage.Instance.SafeToLoadOrSave)
			{
				// Pending positions point into HighScores, which LoadStatistics has just refilled,
				// so they are dropped before the replay adds new ones.
				highscoreToSave.Clear();

				// Replay happens only before the first successful load; later calls go straight to
				// saving.
				if(!_gotFromStorage)
				{
					bool stillToLoad = !_gotFromStorage;
					// Setting the flag first stops GetCareer below from calling LoadStatistics
					// again and recursing back into this method.
					_gotFromStorage = true;

					// Walking backwards lets RemoveAt drop the current entry without shifting the
					// entries still to visit.
					for(int i=UnsavedToAdd.Count-1; i >=0 ; i--)
					{
						// GetCareer adds an empty career when none matches, so the entry is
						// replayed even for a gamertag with no stored career.
						Career c = GetCareer(UnsavedToAdd[i].gamertag);
						if(c != null)
						{
							int newLevel = c.Level;
							int newExperience = c.Totals.Experience + UnsavedToAdd[i].ExperienceIncreased;
							// Level is floor(sqrt(experience / 7)) with integer division first:
							// 100 experience gives 100 / 7 = 14, sqrt 3.74, level 3.
							newLevel = (int)Math.Floor(Math.Sqrt(newExperience/7));

							// Storage is safe here, so UpdateStatistics does not queue the game
							// again; stillToLoad is true, so the game is also appended to
							// HighScores and queued for saving.
							UpdateStatistics(UnsavedToAdd[i].gamertag, newLevel, newExperience, UnsavedToAdd[i].game, UnsavedToAdd[i].awardsEarned, stillToLoad);
							UnsavedToAdd.RemoveAt(i);
						}
					}
				}

				// Trial mode skips saving entirely; otherwise a failed save prompts a new storage
				// choice unless the player already refused storage.
				if(!GameData.IsTrialMode && !SaveStatistics(false))
				{
					if(
						!AvatarWordWave.AvatarWordWaveGame.GamerRefusedStorage
					)
					{
						Highscores2.Storage.Instance.ReselectStorage();
					}
				}
			}
		}


		/// <summary>
		/// Returns the career whose gamertag is exactly equal, or creates, adds and re-sorts a
		/// blank one when none exists; this method does not queue the new career for saving.
		/// </summary>
		public static Career GetCareer(string gamertag)
		{
			// Loads lazily; when storage is not safe the load does nothing and the search runs
			// over whatever Careers already holds.
			if(!_gotFromStorage)
			{
				LoadStatistics();
			}

			int index = -1;
			for(int i=0; i < Careers.Count; i++)
			{
				if(Careers[i].gamertag == gamertag)
				{
					index = i;
					break;
				}
			}

			if(index > -1)
			{
				return Careers[index];
			}
			else
			{
				Career newC = new Career();
				newC.gamertag = gamertag;
				Careers.Add(newC);
				SortCareers();
				return newC;
			}
		}

		/// <summary>
		/// An unknown gamertag gets a new career through GetCareer, which has zero games and so
		/// needs the tutorial.
		/// </summary>
		public static bool NeedsTutorial(string gamertag)
		{
			if(GetCareer(gamertag).TotalGames == 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Folds one finished game into the named career and queues it for saving. A gamertag with
		/// no career is not created here, so only the high-score append and dirty flag take effect.
		/// The newLevel and newExperience passed in are replaced when an award bonus is granted.
		/// </summary>
		public static void UpdateStatistics(string gamertag, int newLevel, int newExperience, GameStats current, Awards awardEarned, bool addToHighScores)
		{
			Career career = null;
			for(int i=0; i < Careers.Count; i++)
			{
				if(Careers[i].gamertag == gamertag)
				{
					career = Careers[i];
					// Queued before the storage check, so the career is written on the next
					// SaveStatistics even if this game is also kept in UnsavedToAdd.
					careerToSave.Add(career);

					break;
				}
			}

			if(career != null)
			{
				// Without storage the game is remembered for replay; ExperienceIncreased is taken
				// before any award bonus below is added to the game.
				if(!Highscores2.Storage.Instance.SafeToLoadOrSave)
				{
					UnsavedStats newUS = new UnsavedStats();
					newUS.game = current;
					newUS.awardsEarned = awardEarned;
					newUS.gamertag = gamertag;
					newUS.ExperienceIncreased = current.Experience;

					UnsavedToAdd.Add(newUS);
				}


				career.TotalGames++;

				// Adds the game's ribbon points per category, each summed over the game's three
				// periods.
				career.Totals.RibbonsEarned.BestWordScore += current.GetRibbonPoints(RibbonName.BestWordScore);
				career.Totals.RibbonsEarned.Defense += current.GetRibbonPoints(RibbonName.Defense);
				career.Totals.RibbonsEarned.Knockouts += current.GetRibbonPoints(RibbonName.Knockouts);
				career.Totals.RibbonsEarned.LongestWord += current.GetRibbonPoints(RibbonName.LongestWord);
				career.Totals.RibbonsEarned.MostLetters += current.GetRibbonPoints(RibbonName.MostLetters);
				career.Totals.RibbonsEarned.MostWords += current.GetRibbonPoints(RibbonName.MostWords);
				career.Totals.RibbonsEarned.Score += current.GetRibbonPoints(RibbonName.Score);
				career.Totals.RibbonsEarned.TotalWordLength += current.GetRibbonPoints(RibbonName.TotalWordLength);
				career.Totals.RibbonsEarned.Twirls += current.GetRibbonPoints(RibbonName.Twirls);

				// Counts ribbons by colour before the award checks, so those checks see this
				// game's ribbons.
				career.UpdateRibbons(current);

				                bool blueAward = false;
                List<int> missingRibbons = career.Blue.MissingRibbons();
                // A null list and an empty list of missing blue ribbons both count as having every
                // blue ribbon.
                if (missingRibbons == null)
                {
                    blueAward = true;
                }
                else if (missingRibbons.Count == 0)
                {
                    blueAward = true;
                }

                bool allRibbonsAward = false;
                // All three colours must have no missing ribbons for the collector award.
                missingRibbons = new List<int>();
                missingRibbons.AddRange(career.Blue.MissingRibbons());
                missingRibbons.AddRange(career.Red.MissingRibbons());
                missingRibbons.AddRange(career.White.MissingRibbons());
                if (missingRibbons.Count == 0)
                {
                    allRibbonsAward = true;
                }

                // The bonus applies only when SetAward returns true. AddToExperienceForAward adds
                // the gap to the next level to the game's third period. With 100 prior-plus-game
                // experience, level 3 starts at 63 and level 4 at 112, so 49 is added, and 149 / 7
                // = 21 gives level 4.
                if (blueAward && career.AwardsEarned.SetAward(Award.BlueRibbonPro, true))
                {
                    current.AddToExperienceForAward(career.Level, career.Totals.Experience, 2);
                    // Totals.Experience is still the pre-game value here, so the sum counts the
                    // game's experience once, bonus included.
                    newExperience = career.Totals.Experience + current.Experience;
                    newLevel = (int)Math.Floor(Math.Sqrt(newExperience / 7));
                }

                if (allRibbonsAward && career.AwardsEarned.SetAward(Award.RibbonCollector, true))
                {
                    // When both awards are newly set, the second bonus is measured from the
                    // experience after the first one.
                    current.AddToExperienceForAward(career.Level, career.Totals.Experience, 2);
                    newExperience = career.Totals.Experience + current.Experience;
                    newLevel = (int)Math.Floor(Math.Sqrt(newExperience / 7));
                }




				// Level and experience take the final computed values; each game statistic is then
				// added to the career totals.
				career.Level = newLevel;
				career.Totals.Experience = newExperience;
				career.Totals.BestWordScore += current.BestWordScore;
				career.Totals.Defense += current.Defense;
				career.Totals.Knockouts += current.Knockouts;
				career.Totals.Letters += current.Letters;
				career.Totals.Rank += current.Rank;
				career.Totals.Score += current.Score;
				career.Totals.LongWords += current.LongWords;
				career.Totals.TotalWordLength += current.TotalWordLength;
				career.Totals.Twirls += current.Twirls;
				career.Totals.Words += current.Words;

				
				career.AwardsEarned.UpdateAwards(awardEarned, true);
				// Runs after the bonuses, so a game copied into a best-games slot carries the
				// bonus experience.
				career.UpdateBestGames(current);
			}

			if(addToHighScores)
			{
				// Records the index the game will occupy, which is the count before Add.
				highscoreToSave.Add(HighScores.Count);
				HighScores.Add(current);
			}

			// Marked dirty even when no career matched.
			_HighscoresIsDirty = true;
		}

		/// <summary>
		/// Writes every queued career (or every career when allStats is true), then every queued
		/// high score, then asks storage to start saving. Returns false if any write throws, any
		/// storage call returns false, or StartSaving fails. Both queues are emptied even after a
		/// failure, so a later call does not retry failed entries.
		/// </summary>
		public static bool SaveStatistics(bool allStats)
		{
			bool saved = true;

			if(allStats)
			{
				careerToSave.Clear();
				for(int i=0; i < Careers.Count; i++)
				{
					careerToSave.Add(Careers[i]);
				}
			}

			for(int i=0; i < careerToSave.Count; i++)
			{
				try
				{
					string sv = careerToSave[i].ToSV();

					// A career is stored as a "Career" record with its experience and level as the
					// numeric values and its ToSV text as the note.
					if(!Highscores2.Storage.Instance.UpdateHighscores(
						careerToSave[i].gamertag,
						"Career",
						careerToSave[i].Totals.Experience,
						careerToSave[i].Level,
						sv
						))
					{
						saved = false;
					}
				}
				catch{ saved = false; }
			}

			careerToSave.Clear();


			for(int i=0; i < highscoreToSave.Count; i++)
			{
				try
				{
					// Each position is read from HighScores at save time, so it must still point
					// at the game appended by UpdateStatistics.
					string sv = HighScores[highscoreToSave[i]].ToSV();

					Highscores2.Highscore h = new Highscores2.Highscore();

					h.Date = HighScores[highscoreToSave[i]].timestamp;
					h.Gamertag = HighScores[highscoreToSave[i]].gamertag;
					h.Gametype = "Score";
					h.Score = HighScores[highscoreToSave[i]].Score;
					// The game's total ribbon points over all three periods.
					h.Statistic = HighScores[highscoreToSave[i]].TotalRibbonPoints;
					h.Note = sv;

					if(!Highscores2.Storage.Instance.AddHighscore(h, false))
					{
						saved = false;
					}
				}
				catch{ saved = false; }
			}

			highscoreToSave.Clear();

			// Runs even when earlier writes failed.
			if (!Highscores2.Storage.Instance.StartSaving())
			{
				saved = false;
			}

			return saved;
		}
		

		public void Destroy()
		{
		}
		
	}



	/// <summary>
	/// One game's results kept while storage could not be written, with the experience it added,
	/// for replay by LoadUnsavedStats.
	/// </summary>
	public class UnsavedStats
	{
		public string gamertag = "";
		public GameStats game = new GameStats();
		public Awards awardsEarned = new Awards();
		public int ExperienceIncreased;

		public UnsavedStats()
		{}
	}

	/// <summary>
	/// A player's accumulated totals, ribbon counts by colour, awards and ten best-game slots,
	/// serialised to one '@'-separated text record.
	/// </summary>
	public class Career
	{
		public string gamertag = "";
		public int Level;
		public int lastLevel;
		public int lastExperience;
		public Stats Totals = new Stats(true);
		public int TotalGames;

		public Ribbons Blue = new Ribbons(0, 9999999);
		public Ribbons Red = new Ribbons(0, 9999999);
		public Ribbons White = new Ribbons(0, 9999999);

		public Awards AwardsEarned = new Awards();

		public List<GameStats> BestGames = new List<GameStats>();

		/// <summary>
		/// Each average is integer division of a total by TotalGames and returns 0 when no games
		/// are recorded: 250 score over 3 games gives 83.
		/// </summary>
		public int AvgExp { get {
							if(TotalGames != 0)
							{
								return Totals.Experience / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgBestWord { get {
							if(TotalGames != 0)
							{
								return Totals.BestWordScore / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgDefense { get {
							if(TotalGames != 0)
							{
								return Totals.Defense / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgKnockouts { get {
							if(TotalGames != 0)
							{
								return Totals.Knockouts / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgLetters { get {
							if(TotalGames != 0)
							{
								return Totals.Letters / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgRank { get {
							if(TotalGames != 0)
							{
								return Totals.Rank / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgScore { get {
							if(TotalGames != 0)
							{
								return Totals.Score / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgLongWords { get {
							if(TotalGames != 0)
							{
								return Totals.LongWords / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgTotalWordLength { get {
							if(TotalGames != 0)
							{
								return Totals.TotalWordLength / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgTwirls { get {
							if(TotalGames != 0)
							{
								return Totals.Twirls / TotalGames;
							}
							else
								return 0;
							} }
		public int AvgWords { get {
							if(TotalGames != 0)
							{
								return Totals.Words / TotalGames;
							}
							else
								return 0;
							} }
		/// <summary>
		/// Divides total word length by total words, not games: 50 letters over 12 words gives 4.
		/// Returns 0 when there are no games or no words.
		/// </summary>
		public int AvgWordLength { get {
							if(TotalGames != 0)
							{
								if(Totals.Words != 0)
									return Totals.TotalWordLength / Totals.Words;
								else
									return 0;
							}
							else
								return 0;
							} }
		public int AvgRibbonsEarned { get {
							if(TotalGames != 0)
							{
								return Totals.RibbonsEarned.Total / TotalGames;
							}
							else
								return 0;
							} }

		/// <summary>
		/// Each Best getter returns the slot cached in its index field. Only when that field is -1
		/// does it scan every slot for the highest value and cache the winner, keeping the first
		/// slot on ties.
		/// </summary>
		public GameStats BestExperience { get {
							if(_bestExperience == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].Experience > BestGames[bestI].Experience)
									{
										bestI = i;
									}
								}
								_bestExperience = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestExperience];
							}
							} }
		public GameStats BestScore { get {
							if(_bestScore == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].Score > BestGames[bestI].Score)
									{
										bestI = i;
									}
								}
								_bestScore = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestScore];
							}
							} }
		public GameStats BestWords { get {
							if(_bestWords == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].Words > BestGames[bestI].Words)
									{
										bestI = i;
									}
								}
								_bestWords = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestWords];
							}
							} }
		public GameStats BestLetters { get {
							if(_bestLetters == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].Letters > BestGames[bestI].Letters)
									{
										bestI = i;
									}
								}
								_bestLetters = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestLetters];
							}
							} }
		public GameStats BestTotalWordLength { get {
							if(_bestTotalWordLength == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].TotalWordLength > BestGames[bestI].TotalWordLength)
									{
										bestI = i;
									}
								}
								_bestTotalWordLength = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestTotalWordLength];
							}
							} }
		public GameStats BestLongWords { get {
							if(_bestLongWords == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].LongWords > BestGames[bestI].LongWords)
									{
										bestI = i;
									}
								}
								_bestLongWords = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestLongWords];
							}
							} }
		public GameStats BestKnockouts { get {
							if(_bestKnockouts == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].Knockouts > BestGames[bestI].Knockouts)
									{
										bestI = i;
									}
								}
								_bestKnockouts = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestKnockouts];
							}
							} }
		public GameStats BestTwirls { get {
							if(_bestTwirls == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].Twirls > BestGames[bestI].Twirls)
									{
										bestI = i;
									}
								}
								_bestTwirls = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestTwirls];
							}
							} }
		public GameStats BestDefense { get {
							if(_bestDefense == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].Defense > BestGames[bestI].Defense)
									{
										bestI = i;
									}
								}
								_bestDefense = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestDefense];
							}
							} }
		public GameStats BestBestWordScore { get {
							if(_bestWordScore == -1)
							{
								int bestI = 0;
								for(int i=1; i < BestGames.Count; i++)
								{
									if(BestGames[i].BestWordScore > BestGames[bestI].BestWordScore)
									{
										bestI = i;
									}
								}
								_bestWordScore = bestI;
								return BestGames[bestI];
							}
							else
							{
								return BestGames[_bestWordScore];
							}
							} }
		
		// HAVE TO USE THIS C'TOR
		public Career()
		{
			// Replaces the initialiser's list with ten blank games so every slot index from 0 to 9
			// exists; UpdateBestGames and FromSV index these slots directly.
			BestGames = new List<GameStats>();
			for(int i=0; i < 10; i++)
			{
				BestGames.Add(new GameStats());
			}
		}


		/// <summary>
		/// Each category's best game lives in its own fixed slot of BestGames: experience in slot 0
		/// (the default value), score in 1, on through best word score in 9. FromSV restores slots
		/// by position, so the mapping survives a save and load. A value of -1 would make the
		/// matching getter scan and cache instead.
		/// </summary>
		private int _bestScore = 1, _bestWords = 2, _bestLetters = 3,
					_bestTotalWordLength = 4, _bestLongWords = 5,
					_bestKnockouts = 6, _bestTwirls = 7, _bestDefense = 8,
					_bestWordScore = 9,
					_bestExperience;


		/// <summary>
		/// Writes the marker, gamertag, level, games played, totals, blue, red and white ribbons,
		/// awards and the ten best games, each followed by '@', then Strings.newLine; FromSV reads
		/// the fields back by this position.
		/// </summary>
		public string ToSV()
		{
			string returnStr = field;
			returnStr+=sep[0];

			returnStr+=gamertag;
			returnStr+=sep[0];

			returnStr+=Level;
			returnStr+=sep[0];

			returnStr+=TotalGames;
			returnStr+=sep[0];

			returnStr+=Totals.ToSV();
			returnStr+=sep[0];

			returnStr+=Blue.ToSV();
			returnStr+=sep[0];

			returnStr+=Red.ToSV();
			returnStr+=sep[0];

			returnStr+=White.ToSV();
			returnStr+=sep[0];

			returnStr+=AwardsEarned.ToSV();
			returnStr+=sep[0];

			for(int i=0; i < BestGames.Count; i++)
			{
				returnStr+=BestGames[i].ToSV();
				returnStr+=sep[0];
			}

			returnStr+=Strings.newLine;

			return returnStr;
		}

		

		/// <summary>
		/// Only text starting with the Career marker is parsed; other input leaves the object
		/// unchanged. Each field is parsed in its own try, so a bad field keeps its previous value
		/// and later fields still load.
		/// </summary>
		public void FromSV(string sv)
		{
			if(sv.StartsWith(field))
			{
				// Index 0 is the marker, so parsing starts at 1, and indices 9 to 18 fill
				// BestGames slots 0 to 9. The text after the final '@' maps past the last slot,
				// and the exception it raises is swallowed.
				string[] split = sv.Split(sep);

				for(int i=1; i < split.Length; i++)
				{
					try
					{
						if(i == 1)
							gamertag = split[i];

						if(i == 2)
							Level = Convert.ToInt32(split[i]);

						if(i == 3)
							TotalGames = Convert.ToInt32(split[i]);

						if(i == 4)
							Totals.FromSV(split[i]);

						if(i == 5)
							Blue.FromSV(split[i]);

						if(i == 6)
							Red.FromSV(split[i]);

						if(i == 7)
							White.FromSV(split[i]);

						if(i == 8)
							AwardsEarned.FromSV(split[i]);

						if(i >= 9)
							BestGames[i-9].FromSV(split[i]);
					}
					catch{}
				}
			}
		}

		/// <summary>
		/// For each ribbon category, adds the number of periods whose ribbon points equal that
		/// colour's value, so one game adds at most three of a colour per category.
		/// </summary>
		public void UpdateRibbons(GameStats current)
		{
			Blue.BestWordScore += current.GetBlue(RibbonName.BestWordScore);
			Blue.Defense += current.GetBlue(RibbonName.Defense);
			Blue.Knockouts += current.GetBlue(RibbonName.Knockouts);
			Blue.LongestWord += current.GetBlue(RibbonName.LongestWord);
			Blue.MostLetters += current.GetBlue(RibbonName.MostLetters);
			Blue.MostWords += current.GetBlue(RibbonName.MostWords);
			Blue.Score += current.GetBlue(RibbonName.Score);
			Blue.TotalWordLength += current.GetBlue(RibbonName.TotalWordLength);
			Blue.Twirls += current.GetBlue(RibbonName.Twirls);

			Red.BestWordScore += current.GetRed(RibbonName.BestWordScore);
			Red.Defense += current.GetRed(RibbonName.Defense);
			Red.Knockouts += current.GetRed(RibbonName.Knockouts);
			Red.LongestWord += current.GetRed(RibbonName.LongestWord);
			Red.MostLetters += current.GetRed(RibbonName.MostLetters);
			Red.MostWords += current.GetRed(RibbonName.MostWords);
			Red.Score += current.GetRed(RibbonName.Score);
			Red.TotalWordLength += current.GetRed(RibbonName.TotalWordLength);
			Red.Twirls += current.GetRed(RibbonName.Twirls);

			White.BestWordScore += current.GetWhite(RibbonName.BestWordScore);
			White.Defense += current.GetWhite(RibbonName.Defense);
			White.Knockouts += current.GetWhite(RibbonName.Knockouts);
			White.LongestWord += current.GetWhite(RibbonName.LongestWord);
			White.MostLetters += current.GetWhite(RibbonName.MostLetters);
			White.MostWords += current.GetWhite(RibbonName.MostWords);
			White.Score += current.GetWhite(RibbonName.Score);
			White.TotalWordLength += current.GetWhite(RibbonName.TotalWordLength);
			White.Twirls += current.GetWhite(RibbonName.Twirls);
		}

		/// <summary>
		/// Compares the game with the best in each category and copies it into the slot of every
		/// category it strictly beats, so one game can fill several slots and a tie keeps the older
		/// game. Values are copied into the existing slot objects through CopyTo.
		/// </summary>
		public void UpdateBestGames(GameStats current)
		{
			List<int> replaces = new List<int>();

			// Reading each Best getter first fills its cached index before that index is added to
			// replaces.
			if(current.Experience > BestExperience.Experience)
			{
				replaces.Add(_bestExperience);
			}
			if(current.BestWordScore > BestBestWordScore.BestWordScore)
			{
				replaces.Add(_bestWordScore);
			}
			if(current.Defense > BestDefense.Defense)
			{
				replaces.Add(_bestDefense);
			}
			if(current.Knockouts > BestKnockouts.Knockouts)
			{
				replaces.Add(_bestKnockouts);
			}
			if(current.Letters > BestLetters.Letters)
			{
				replaces.Add(_bestLetters);
			}
			if(current.Score > BestScore.Score)
			{
				replaces.Add(_bestScore);
			}
			if(current.LongWords > BestLongWords.LongWords)
			{
				replaces.Add(_bestLongWords);
			}
			if(current.TotalWordLength > BestTotalWordLength.TotalWordLength)
			{
				replaces.Add(_bestTotalWordLength);
			}
			if(current.Twirls > BestTwirls.Twirls)
			{
				replaces.Add(_bestTwirls);
			}
			if(current.Words > BestWords.Words)
			{
				replaces.Add(_bestWords);
			}

			if(replaces.Count > 0)
			{
				for(int i=0; i < replaces.Count; i++)
				{
					current.CopyTo(BestGames[replaces[i]]);
				}
			}
		}

		/// <summary>
		/// '@' separates Career fields; GameStats uses '(' for its own fields.
		/// </summary>
		static readonly char[] sep = { '@' };
		/// <summary>
		/// Prefix that FromSV requires at the start of the text before it parses anything.
		/// </summary>
		static readonly string field = Strings.fS+"Career"+Strings.fE;

		public void Destroy()
		{
		}
	}

	/// <summary>
	/// One game's results split into three periods; totals over the periods are computed on each
	/// read.
	/// </summary>
	public class GameStats
	{
		public string gamertag = "";
		public DateTime timestamp = DateTime.Now;
		public int Rank = 0;

		/// <summary>
		/// Three periods are assumed throughout this class; AddToExperienceForAward takes the
		/// period index as round.
		/// </summary>
		public Stats[] Period = new Stats[3]{new Stats(), new Stats(), new Stats()};

		public int TotalRibbonPoints { get { return Period[0].RibbonsEarned.Total +
												Period[1].RibbonsEarned.Total +
												Period[2].RibbonsEarned.Total; } }
		public int TotalBlueRibbons { get { return Period[0].RibbonsEarned.BlueTotal +
												Period[1].RibbonsEarned.BlueTotal +
												Period[2].RibbonsEarned.BlueTotal; } }
		public int TotalRedRibbons { get { return Period[0].RibbonsEarned.RedTotal +
												Period[1].RibbonsEarned.RedTotal +
												Period[2].RibbonsEarned.RedTotal; } }
		public int TotalWhiteRibbons { get { return Period[0].RibbonsEarned.WhiteTotal +
												Period[1].RibbonsEarned.WhiteTotal +
												Period[2].RibbonsEarned.WhiteTotal; } }

		public int GetRibbonPoints(RibbonName name)
		{
			return Period[0].RibbonsEarned.GetRibbonPoints(name) +
					Period[1].RibbonsEarned.GetRibbonPoints(name) +
					Period[2].RibbonsEarned.GetRibbonPoints(name);
		}
		public int GetBlue(RibbonName name)
		{
			int returnInt = 0;
			// Counts periods whose point value for the category equals the blue ribbon's value;
			// GetRed and GetWhite do the same for their colours.
			if(Period[0].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.Blue)
				returnInt++;
			if(Period[1].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.Blue)
				returnInt++;
			if(Period[2].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.Blue)
				returnInt++;
			return returnInt;
		}
		public int GetRed(RibbonName name)
		{
			int returnInt = 0;
			if(Period[0].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.Red)
				returnInt++;
			if(Period[1].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.Red)
				returnInt++;
			if(Period[2].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.Red)
				returnInt++;
			return returnInt;
		}
		public int GetWhite(RibbonName name)
		{
			int returnInt = 0;
			if(Period[0].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.White)
				returnInt++;
			if(Period[1].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.White)
				returnInt++;
			if(Period[2].RibbonsEarned.GetRibbonPoints(name) == (int)Ribbon.White)
				returnInt++;
			return returnInt;
		}


		/// <summary>
		/// Each total sums the three periods and is clamped to 0 if negative: -5, 3 and 1 give -1,
		/// reported as 0.
		/// </summary>
		public int Experience { get { int returnInt = Period[0].Experience +
												Period[1].Experience +
												Period[2].Experience;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int Score { get { int returnInt = Period[0].Score +
												Period[1].Score +
												Period[2].Score;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int Words { get { int returnInt = Period[0].Words +
												Period[1].Words +
												Period[2].Words;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int Letters { get { int returnInt = Period[0].Letters +
												Period[1].Letters +
												Period[2].Letters;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int TotalWordLength { get { int returnInt = Period[0].TotalWordLength +
												Period[1].TotalWordLength +
												Period[2].TotalWordLength;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int LongWords { get { int returnInt = Period[0].LongWords +
												Period[1].LongWords +
												Period[2].LongWords;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int Knockouts { get { int returnInt = Period[0].Knockouts +
												Period[1].Knockouts +
												Period[2].Knockouts;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int Twirls { get { int returnInt = Period[0].Twirls +
												Period[1].Twirls +
												Period[2].Twirls;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int Defense { get { int returnInt = Period[0].Defense +
												Period[1].Defense +
												Period[2].Defense;
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }
		public int BestWordScore { get { int returnInt = GetBestWord();
								if(returnInt < 0)
								{
									return 0;
								} return returnInt; } }


		/// <summary>
		/// Starts as a one-character array so the first BestWord read triggers GetBestWord.
		/// </summary>
		private char[] _bestword = new char[] { ' ' };

		/// <summary>
		/// Returns the highest period BestWordScore, preferring the earlier period on ties, and
		/// caches that period's word: scores 10, 15 and 15 choose period 1.
		/// </summary>
		public int GetBestWord()
		{
			if(Period[0].BestWordScore >= Period[1].BestWordScore &&
				Period[0].BestWordScore >= Period[2].BestWordScore)
			{
				_bestword = Period[0].BestWord;
				return Period[0].BestWordScore;
			}
			else if(Period[1].BestWordScore >= Period[0].BestWordScore &&
				Period[1].BestWordScore >= Period[2].BestWordScore)
			{
				_bestword = Period[1].BestWord;
				return Period[1].BestWordScore;
			}
			else
			{
				_bestword = Period[2].BestWord;
				return Period[2].BestWordScore;
			}
		}
		/// <summary>
		/// Recomputes whenever the cached word is null or at most two characters long, which
		/// includes the initial placeholder.
		/// </summary>
		public char[] BestWord { get { if(_bestword == null || _bestword.Length <= 2)
											GetBestWord();
										return _bestword; } }

		/// <summary>
		/// Writes the marker, rank, timestamp and the three periods, each followed by '('; the
		/// gamertag is not included, so LoadHighscores takes it from the storage record.
		/// </summary>
		public string ToSV()
		{
			string returnStr = field;
			returnStr+=sep[0];

			returnStr+=Rank;
			returnStr+=sep[0];

			// DateTime.ToString uses the current culture, and FromSV parses the text back with
			// DateTime.Parse under the culture in effect at that time.
			returnStr+=timestamp.ToString();
			returnStr+=sep[0];

			returnStr+=Period[0].ToSV();
			returnStr+=sep[0];

			returnStr+=Period[1].ToSV();
			returnStr+=sep[0];

			returnStr+=Period[2].ToSV();
			returnStr+=sep[0];

			returnStr+=Strings.newLine;

			return returnStr;
		}

		/// <summary>
		/// Only text starting with the GameStats marker is parsed; a field that fails to parse is
		/// skipped and leaves its member unchanged.
		/// </summary>
		public void FromSV(string sv)
		{
			if(sv.StartsWith(field))
			{
				string[] split = sv.Split(sep);

				for(int i=1; i < split.Length; i++)
				{
					try
					{
						if(i == 1)
							Rank = Convert.ToInt32(split[i]);

						if(i == 2)
							timestamp = DateTime.Parse(split[i]);

						if(i == 3)
							Period[0].FromSV(split[i]);

						if(i == 4)
							Period[1].FromSV(split[i]);

						if(i == 5)
							Period[2].FromSV(split[i]);
					}
					catch{}
				}
			}
		}

		/// <summary>
		/// Copies into an existing GameStats and hands the periods to Stats.CopyTo; the best-word
		/// array is shared, since assigning an array copies the reference.
		/// </summary>
		public void CopyTo(GameStats copy)
		{
			copy._bestword = _bestword;
			copy.gamertag = gamertag;
			copy.Rank = Rank;
			copy.timestamp = timestamp;
			
			Period[0].CopyTo(copy.Period[0]);
			Period[1].CopyTo(copy.Period[1]);
			Period[2].CopyTo(copy.Period[2]);
		}

		/// <summary>
		/// Adds to Period[round] the experience between the level reached by exp plus this game's
		/// experience and the next level: 200 gives 200 / 7 = 28 and level 5, at 175, while level 6
		/// starts at 252, so 77 is added.
		/// </summary>
		public void AddToExperienceForAward(int lvl, int exp, int round)
		{
			int level = (int)Math.Floor(Math.Sqrt((exp+Experience)/7));
			int levelExperience = (level*level) * 7;
			int nextLevelExperience = ((level+1)*(level+1)) * 7;

			Period[round].Experience += (nextLevelExperience - levelExperience);
		}

		static readonly char[] sep = { '(' };
		static readonly string field = Strings.fS+"GameStats"+Strings.fE;

		public void Destroy()
		{
		}
	}
}
