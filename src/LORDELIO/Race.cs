/*
 * Holds the settings of the race being played in static fields. Initialize() restores defaults for
 * every setting except name and track number, which keep their previous values. The overload
 * resets the defaults first, then applies the name, track, laps, venue and direction. Venue,
 * direction, laps and track number can only be changed through that overload. Power-up and ammo
 * values return to defaults there, so callers assign them afterwards, as
 * RaceInformation.SetupCurrentRace does.
 */
namespace LORDELIO
{
	public class Race
	{
		public static track Track;
		private static Venue _venue = Venue.Matterhorn;
		private static TrackDirection _direction = TrackDirection.Normal;
		private static int _laps = 3;
		public static string name = "";
		public static int boostersPerLap = 1;
		public static int primaryAmmoPerLap = 1;
		public static int secondaryAmmoPerLap = 0;
		public static int NumberOfPowerUps = 64;
		public static float boosterPercent = 0.5f;
		public static float primaryAmmoPercent = 0.2f;
		public static float coinsPercent = 0.2f;
		public static float secondaryAmmoPercent = 0.1f;
		public static int NumberOfObstructions = 0;
		public static double curRaceTime = 0;
		public static double raceStart = -5.5;
		public static bool raceFinished = false;
		public static double raceFinishedTime = 999999;
		public static bool startedRace = false;

		public static Venue venue
		{
			get { return _venue; }
		}
		public static TrackDirection direction
		{
			get { return _direction; }
		}
		public static int laps
		{
			get { return _laps; }
		}
		private static int _trackNumber = -1;
		public static int trackNumber
		{
			get { return _trackNumber; }
		}

		public static void Initialize()
		{
			_venue = Venue.Matterhorn;
			_direction = TrackDirection.Normal;
			_laps = 3;
			boostersPerLap = 1;
			primaryAmmoPerLap = 1;
			secondaryAmmoPerLap = 0;
			NumberOfPowerUps = 64;
			boosterPercent = 0.5f;
			primaryAmmoPercent = 0.2f;
			coinsPercent = 0.2f;
			secondaryAmmoPercent = 0.1f;
            NumberOfObstructions = 0;
			curRaceTime = 0;
			raceStart = -5.5;
			raceFinished = false;
			raceFinishedTime = 999999;
			startedRace = false;
		}

		public static void Initialize(string Name, int Track, Venue Venue, TrackDirection Direction, int Laps)
		{
			Initialize();

			// used to LOAD A PRE-SPECIFIED TRACK
			_trackNumber = Track;
			name = Name;

			_laps = Laps;

			_venue = Venue;
			_direction = Direction;

		}
	}
}
