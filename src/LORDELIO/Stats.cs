/*
 * Holds a player's eleven counters, best word and ribbons. It writes them as "[Stats]", then the
 * counters, the best word and the Ribbons text, all comma separated. FromSV reads the same layout
 * back, and CopyTo copies through it.
 */
using System;

namespace LORDELIO
{
	public class Stats
	{
		public int Experience, Score, Words, Letters, TotalWordLength, LongWords,
					Knockouts, Twirls, Defense, BestWordScore, Rank;
		public char[] BestWord = new char[] { ' ' };
		public Ribbons RibbonsEarned;

		public Stats() : this(false)
		{
		}

		// career totals add up ribbon points, so their ribbons are not kept to one period's 0..3
		public Stats(bool career)
		{
			// Career ribbons can reach 9999999, so added-up points are not clamped to 3.
			RibbonsEarned = career ? new Ribbons(0, 9999999) : new Ribbons();
		}

		public string ToSV()
		{
			int[] ints = Ints();
			string returnStr = field;
			for(int i=0; i < ints.Length; i++)
			{
				returnStr+=sep[0];
				returnStr+=ints[i];
			}
			returnStr+=sep[0];
			returnStr+=new string(BestWord);
			returnStr+=sep[0];
			returnStr+=RibbonsEarned.ToSV();
			return returnStr;
		}

		public void FromSV(string sv)
		{
			if(sv.StartsWith(field))
			{
				string[] split = sv.Split(sep);
				int[] ints = Ints();

				// Parts 1 to 11 are the counters, part 12 is the best word and part 13 is the
				// Ribbons text, whose ';' separators survive the comma split.
				for(int i=1; i < split.Length; i++)
				{
					try
					{
						if(i <= ints.Length)
							ints[i-1] = Convert.ToInt32(split[i]);

						if(i == ints.Length+1)
							BestWord = split[i].ToCharArray();

						if(i == ints.Length+2)
							RibbonsEarned.FromSV(split[i]);
					}
					catch{}
				}
				// Counters that were missing or did not parse keep their old values, since ints
				// started as a copy of them.
				FromInts(ints);
			}
		}

		public void CopyTo(Stats copy)
		{
			copy.FromInts(Ints());
			copy.BestWord = (char[])BestWord.Clone();
			// Ribbons are copied through their text, so the copy keeps its own bounds and clamps
			// to them.
			copy.RibbonsEarned.FromSV(RibbonsEarned.ToSV());
		}

		private int[] Ints()
		{
			return new int[] { Experience, Score, Words, Letters, TotalWordLength, LongWords,
								Knockouts, Twirls, Defense, BestWordScore, Rank };
		}

		private void FromInts(int[] ints)
		{
			Experience = ints[0]; Score = ints[1]; Words = ints[2]; Letters = ints[3];
			TotalWordLength = ints[4]; LongWords = ints[5]; Knockouts = ints[6];
			Twirls = ints[7]; Defense = ints[8]; BestWordScore = ints[9]; Rank = ints[10];
		}

		// GameStats and Career use '(' and '@'; the Ribbons inside use ';'
		static readonly char[] sep = { ',' };
		static readonly string field = "[Stats]";
	}
}
