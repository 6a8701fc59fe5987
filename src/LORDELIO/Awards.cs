namespace LORDELIO
{
	/// <summary>
	/// Numbering is not by rank: Gold is 0. awardType stores these as ints.
	/// </summary>
	public enum AwardType
	{
		Gold = 0, Bronze = 1, Silver = 2
	}

	public class Awards
	{
		// names as the Tutorial's award pages give them, in Award order
		public static string[] awardName = new string[] {
			"First Four Letter Word", "First Five Letter Word", "First Six Letter Word", "First Seven Letter Word",
			"Perfect Twirl", "Perfect 2X Twirl", "Perfect 3X Twirl", "Perfect Multi Twirl",
			"Knock 'Em Out", "Double Knock Out", "All Knocked Out",
			"Avoid a Wave", "Avoid the Waves", "Avoid 'Em All", "Riptide Rider",
			"Wave Maker", "Wave Whirlwind", "Tsunami Maker",
			"Wordly Wise", "Spelling Sensation", "Vocabulary Commander",
			"Blue Ribbon Pro", "Ribbon Collector", "Ribbon Master", "Ribbon Dominator" };

		// earned in a moment: bronze; over a period: silver; over a whole game or more: gold
		private const int B = (int)AwardType.Bronze, S = (int)AwardType.Silver, G = (int)AwardType.Gold;
		/// <summary>
		/// Parallel to awardName: index i is the type of award i. Both arrays must stay the same
		/// length (25).
		/// </summary>
		public static int[] awardType = new int[] {
			B, B, B, B,
			B, B, B, B,
			B, B, B,
			B, S, S, G,
			S, B, G,
			G, S, G,
			G, G, G, G };

		/// <summary>
		/// Indexed by (int)Award, so Award's values must run 0..24 in the order of awardName.
		/// </summary>
		public bool[] earned = new bool[awardName.Length];

		public Awards()
		{
		}

		// returns true only when the award was not earned before
		public bool SetAward(Award award, bool value)
		{
			bool newlyEarned = value && !earned[(int)award];
			earned[(int)award] = value;
			return newlyEarned;
		}

		// merge: keep what is earned here and add the others' awards; otherwise copy the others' awards
		public void UpdateAwards(Awards awards, bool merge)
		{
			for(int i=0; i < earned.Length; i++)
			{
				earned[i] = awards.earned[i] || (merge && earned[i]);
			}
		}

		/// <summary>
		/// Writes "[Awards]" followed by one 'T' or 'F' per award, in index order. For example, 25
		/// awards give a 33-character string.
		/// </summary>
		public string ToSV()
		{
			string returnStr = field;
			for(int i=0; i < earned.Length; i++)
			{
				returnStr+=earned[i] ? 'T' : 'F';
			}
			return returnStr;
		}

		public void FromSV(string sv)
		{
			// Without the prefix nothing changes. A short string only updates the leading awards,
			// and any character other than 'T' reads as not earned.
			if(sv.StartsWith(field))
			{
				for(int i=0; i < earned.Length && field.Length+i < sv.Length; i++)
				{
					earned[i] = sv[field.Length+i] == 'T';
				}
			}
		}

		static readonly string field = "[Awards]";
	}
}
