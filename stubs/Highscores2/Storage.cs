// Replacement for Highscores2 (an Xbox 360 high-score saving library): keeps the records in an XML file,
// Storage.FilePath (by default <LocalApplicationData>/AvatarWordWave/highscores.xml). Loading and saving
// are done at once and their events are raised before StartLoading/StartSaving return.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Highscores2
{
    public class Highscore
    {
        public DateTime Date;
        public string Gamertag;
        public string Gametype;
        public int Score;
        public int Statistic;
        public string Note;
    }

    public class HighscoreEventArgs : EventArgs
    {
        public HighscoreEventArgs(Highscore highscore) { Highscore = highscore; }
        public Highscore Highscore { get; private set; }
    }

    public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);

    public class Storage : GameComponent
    {
        /// <summary>The records file; a test may point it elsewhere.</summary>
        public static string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            "AvatarWordWave", "highscores.xml");

        public static Storage Instance { get; private set; }

        static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<Highscore>));
        List<Highscore> records = new List<Highscore>();

        public event EventHandler HighscoresChanged;
        public event EventHandler LoadComplete;
        public event HighscoreEventHandler NewHighscoreFound;
        public event EventHandler SaveComplete;
        public event EventHandler UserRefusedStorage;

        Storage(Game game) : base(game) { }

        /// <summary>Adds the storage to the game's components and makes it Storage.Instance.</summary>
        public static Storage Attach(Game game, bool promptForDevice)
        {
            Instance = new Storage(game);
            game.Components.Add(Instance);
            return Instance;
        }

        /// <summary>The records can be queried and changed once they have been loaded.</summary>
        public bool SafeToLoadOrSave { get { return HasLoaded; } }
        public bool HasLoaded { get; private set; }

        /// <summary>Reads the file (none yet: no records) and raises LoadComplete; false if it cannot be read.</summary>
        public bool StartLoading()
        {
            try
            {
                if (File.Exists(FilePath))
                    using (StreamReader reader = new StreamReader(FilePath))
                        records = (List<Highscore>)serializer.Deserialize(reader);
                else
                    records = new List<Highscore>();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                return false;
            }
            HasLoaded = true;
            LoadComplete?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>There is no other storage to choose: loads again, and if that fails the storage is refused.</summary>
        public void ReselectStorage()
        {
            if (!StartLoading())
                UserRefusedStorage?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Records of a game type (and of one gamer if given), best score first.</summary>
        public Highscore[] QueryHighscores(string gamertag, string gametype, int? top, int? playerScoreCount, int maxScores)
        {
            IEnumerable<Highscore> found = records
                .Where(h => h.Gametype == gametype && (gamertag == null || h.Gamertag == gamertag))
                .OrderByDescending(h => h.Score).ThenBy(h => h.Date);
            if (playerScoreCount.HasValue)
                found = found.GroupBy(h => h.Gamertag).SelectMany(g => g.Take(playerScoreCount.Value))
                    .OrderByDescending(h => h.Score).ThenBy(h => h.Date);
            return found.Take(Math.Min(maxScores, top ?? maxScores)).ToArray();
        }

        /// <summary>Sets the gamer's one record of this game type.</summary>
        public bool UpdateHighscores(string gamertag, string gametype, int score, int statistic, string note)
        {
            return AddHighscore(new Highscore { Date = DateTime.Now, Gamertag = gamertag, Gametype = gametype,
                Score = score, Statistic = statistic, Note = note }, true);
        }

        /// <summary>Adds a record (replacing the gamer's records of that type if asked); raises NewHighscoreFound
        /// when it beats every other record of its type.</summary>
        public bool AddHighscore(Highscore highscore, bool replaceGamersRecords)
        {
            if (!SafeToLoadOrSave)
                return false;
            if (replaceGamersRecords)
                records.RemoveAll(h => h.Gamertag == highscore.Gamertag && h.Gametype == highscore.Gametype);
            bool best = records.All(h => h.Gametype != highscore.Gametype || h.Score < highscore.Score);
            records.Add(highscore);
            HighscoresChanged?.Invoke(this, EventArgs.Empty);
            if (best)
                NewHighscoreFound?.Invoke(this, new HighscoreEventArgs(highscore));
            return true;
        }

        /// <summary>Writes the file and raises SaveComplete; false if it cannot be written.</summary>
        public bool StartSaving()
        {
            if (!SafeToLoadOrSave)
                return false;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                using (StreamWriter writer = new StreamWriter(FilePath))
                    serializer.Serialize(writer, records);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            SaveComplete?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
