/*
 * Holds one value per ribbon category, and every write is clamped to the range given at
 * construction: 0 to 3 by default, for one period's ribbons. The totals add or count the values.
 * ToSV and FromSV turn them into and out of text such as "[Ribbons];3;0;2", with nine values after
 * the tag.
 */
using System;
using System.Collections.Generic;

namespace LORDELIO
{
	public class Ribbons
	{
		// display names in RibbonName order, as the Tutorial's Ribbon Screen page lists the categories
		public static string[] RibbonName = new string[] { "Most Letters Collected", "Most Words Spelled", "Longest Word",
			"Best Word", "Total Word Length", "Knock Outs", "Twirls Completed", "Defense", "Score" };

		// in a period 3 is a blue ribbon, 2 red, 1 white, 0 none; in a career the values are counts
		private int[] values = new int[RibbonName.Length];
		/// <summary>
		/// These are the bounds that Set applies to every write, including the writes that come
		/// from FromSV.
		/// </summary>
		private int min, max;

		public Ribbons() : this(0, 3)
		{
		}

		public Ribbons(int min, int max)
		{
			this.min = min;
			this.max = max;
			for(int i=0; i < values.Length; i++)
			{
				values[i] = min;
			}
		}

		public int MostLetters { get { return values[0]; } set { Set(0, value); } }
		public int MostWords { get { return values[1]; } set { Set(1, value); } }
		public int LongestWord { get { return values[2]; } set { Set(2, value); } }
		public int BestWordScore { get { return values[3]; } set { Set(3, value); } }
		public int TotalWordLength { get { return values[4]; } set { Set(4, value); } }
		public int Knockouts { get { return values[5]; } set { Set(5, value); } }
		public int Twirls { get { return values[6]; } set { Set(6, value); } }
		public int Defense { get { return values[7]; } set { Set(7, value); } }
		public int Score { get { return values[8]; } set { Set(8, value); } }

		private void Set(int i, int value)
		{
			// Example with a range of 0 to 3: 5 is stored as 3, and -1 as 0.
			values[i] = Math.Min(max, Math.Max(min, value));
		}

		public int GetRibbonPoints(RibbonName name)
		{
			// Relies on the RibbonName enum numbering the categories in the same order as the
			// properties above.
			return values[(int)name];
		}

		public int Total { get { int returnInt = 0; for(int i=0; i < values.Length; i++) returnInt += values[i]; return returnInt; } }
		/// <summary>
		/// Counts how many categories hold exactly the value of that Ribbon member.
		/// </summary>
		public int BlueTotal { get { return Count((int)Ribbon.Blue); } }
		public int RedTotal { get { return Count((int)Ribbon.Red); } }
		public int WhiteTotal { get { return Count((int)Ribbon.White); } }

		private int Count(int points)
		{
			int returnInt = 0;
			for(int i=0; i < values.Length; i++)
			{
				if(values[i] == points)
					returnInt++;
			}
			return returnInt;
		}

		// the categories holding a blue ribbon
		public List<int> HasBlue()
		{
			List<int> blues = new List<int>();
			for(int i=0; i < values.Length; i++)
			{
				if(values[i] == (int)Ribbon.Blue)
					blues.Add(i);
			}
			return blues;
		}

		// the categories with nothing in them
		public List<int> MissingRibbons()
		{
			List<int> missing = new List<int>();
			for(int i=0; i < values.Length; i++)
			{
				// A category counts as missing when its value is zero or less.
				if(values[i] <= 0)
					missing.Add(i);
			}
			return missing;
		}

		public string ToSV()
		{
			string returnStr = field;
			for(int i=0; i < values.Length; i++)
			{
				returnStr+=sep[0];
				returnStr+=values[i];
			}
			return returnStr;
		}

		public void FromSV(string sv)
		{
			if(sv.StartsWith(field))
			{
				// split[0] is the tag, so value i-1 comes from split[i]. Extra parts are ignored,
				// missing parts leave the old values, and a part that does not parse is skipped.
				string[] split = sv.Split(sep);

				for(int i=1; i < split.Length && i <= values.Length; i++)
				{
					try
					{
						Set(i-1, Convert.ToInt32(split[i]));
					}
					catch{}
				}
			}
		}

		// Stats, Career and GameStats use ',', '@' and '(' themselves
		static readonly char[] sep = { ';' };
		static readonly string field = "[Ribbons]";
	}
}
