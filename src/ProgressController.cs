/*
 * Keeps the player's persistent progress and local play statistics. Both are written with
 * BinaryFormatter to files under Application.persistentDataPath. init loads both files, stamps and
 * saves the statistics, and subscribes to game state, tutorial and grid events. The grid
 * controller's calls add up moves and score for the current game, which are zeroed on "InitGrid".
 * On "GameOver" the best score and leaderboard are updated and progress is saved. Per-mode
 * leaderboards stay sorted by score and are trimmed to maxLeaderboardCount entries.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class ProgressController : MonoBehaviour
{
	[Serializable]
    public class LeaderBoardEntry {
		public string name;
		public int score;

		public LeaderBoardEntry(string n, int s) {
			name = n;
			score = s;
		}
	}

	[Serializable]
    public class ProgressContainer {
		public bool enableAnalytics = true;
		byte[] deviceId;
		public int bestScore;
		Dictionary<string, List<LeaderBoardEntry>> leaderBoard = new Dictionary<string, List<LeaderBoardEntry>>();
		public string lastPlayedMode = String.Empty;
		public int playsSinceRateApp;
		public bool showRateApp = true;
		public String previousName;
		public bool firstPlay = true;
		 
        /// <summary>
        /// Appends, then re-sorts descending and keeps at most maxLeaderboardCount entries, e.g. a
        /// 26th entry drops the lowest score. bestScore rises when the new score beats it.
        /// </summary>
        public void addScore(string mode, string name, int score)
        {
			if (!leaderBoard.ContainsKey(mode)) {
				leaderBoard.Add(mode, new List<LeaderBoardEntry>());
			}
			leaderBoard[mode].Add(new LeaderBoardEntry(name, score));
			if (bestScore < score) {
				bestScore = score;
			}
			leaderBoard[mode] = leaderBoard[mode].OrderBy(o => -o.score).ToList().GetRange(0, Mathf.Min(leaderBoard[mode].Count, maxLeaderboardCount));
        }

		public List<LeaderBoardEntry> getLeaderBoard(string mode) {
			if (!leaderBoard.ContainsKey(mode)) {
				return new List<LeaderBoardEntry>();				
			}
			// Returns a fresh sorted copy, so callers cannot change the stored list through it.
			return leaderBoard[mode].OrderBy(o => -o.score).ToList().GetRange(0, Mathf.Min(leaderBoard[mode].Count, maxLeaderboardCount));
		}
	}

	public static int maxLeaderboardCount = 25;
	public static int rateAppPlaysTimeout = 5;


	public ProgressContainer progress = new ProgressContainer();
	public LocalStatistics stats;

	public int totalMoves;
	public int currentScore;

	void Awake()
	{
	}


	public void init()
	{
		Debug.Log("fixing mono reflection serializer");
		// Makes Mono's serializer use reflection, which the BinaryFormatter calls below depend on;
		// it is set before loadProgress runs.
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        loadProgress();
		// Reporting stays on only if it was already enabled and the saved progress allows
		// analytics.
		Globals.instance.analyticsController.reportingEnabled &= progress.enableAnalytics;
		Globals.instance.ec.registerDelegate("GameStateChanged", handleGameStateChanged);
		Globals.instance.ec.registerDelegate("TutorialCompleted", handleTutorialCompleted);
		Globals.instance.ec.registerDelegate("InitGrid", handleInitGrid);
		loadStatistics();
		// DateTime ticks are 100-nanosecond units; the updated timestamp is written straight back
		// to disk.
		stats.lastTimeStamp = DateTime.UtcNow.Ticks;
		saveStatistics();
	}

	public void handleGameStateChanged(object o)
    {
		var state = (string)o;
        if (state == "GameOver") {
			if (currentScore > progress.bestScore) {
				progress.bestScore = currentScore;
			}

			var leaderboard = progress.getLeaderBoard(Globals.instance.currentGameMode);
			var topScore = leaderboard != null && leaderboard.Count != 0 ? leaderboard[0] : new LeaderBoardEntry("Player", 0);

			if (currentScore > topScore.score) {
				// The new record is filed under the previous top entry's name, or "Player" when
				// none existed.
				progress.addScore(Globals.instance.currentGameMode, topScore.name, currentScore);
			}

			// Statistics updated below are not saved here; they stay in memory until
			// saveStatistics runs again.
			saveProgress();

			stats.totalGamesPlayed++;
			if (!stats.gamesPlayed.ContainsKey(Globals.instance.currentGameMode)) {
				stats.gamesPlayed[Globals.instance.currentGameMode] = 0;
			}
			stats.gamesPlayed[Globals.instance.currentGameMode] = stats.gamesPlayed[Globals.instance.currentGameMode] + 1;
		}
	}

	public void handleTutorialCompleted(object o) {
		progress.firstPlay = false;
		saveProgress();
	}

    public void handleInitGrid(object o)
    {
		totalMoves = 0;
		currentScore = 0;
    }

    public void incrementTotalMoves()
    {
		totalMoves++;
	}

	public void incrementCurrentScore(int amount) {
		currentScore += amount;
	}


	public string getProgressFileName()
    {
		string path = Application.persistentDataPath;
		path = Path.Combine(path, "progress.dat");
		return path;
	}

    public string getStatsFileName()
    {
		string path = Application.persistentDataPath;
		path = Path.Combine(path, "stats.dat");
		return path;
    }

    /// <summary>
    /// Failures are logged and reported to analytics, not rethrown; the success log line after the
    /// catch runs either way.
    /// </summary>
    public void saveProgress()
    {
		try {
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Create(getProgressFileName());
			bf.Serialize(file, progress);
			file.Close();
		} catch (Exception e) {
			Debug.Log("Exception saving progress" + e);
			Globals.instance.analyticsController.reportException("SaveProgress", false);
		}
		Debug.Log("Successfully saved progress " + getProgressFileName());
    }

	/// <summary>
	/// If deserializing fails, progress keeps the value it already held. A missing file gives fresh
	/// defaults.
	/// </summary>
	void loadProgress()
	{
		if (File.Exists(getProgressFileName())) {
			try {
				BinaryFormatter bf = new BinaryFormatter();
				using FileStream file = File.Open(getProgressFileName(), FileMode.Open);
				progress = (ProgressContainer) bf.Deserialize(file);
				file.Close();
			} catch (Exception e) {
				Debug.Log("Exception loading progress " + e);
				Globals.instance.analyticsController.reportException("LoadProgress", false);
			}
			Debug.Log("Successfully loaded progress " + getProgressFileName());
		}
		else {
			Debug.Log("Progress file does not exist " + getProgressFileName());
			progress = new ProgressContainer();
		}
	}

	/// <summary>
	/// Records the current game's score under the given name for the current mode and saves at
	/// once.
	/// </summary>
	public void registerProgress(string name)
    {
		registerProgress(name, currentScore);
    }

	public void registerProgress(string name, int score)
    {
		progress.addScore(Globals.instance.currentGameMode, name, score);
		saveProgress();
    }

	public class BoardContainer
    {
		int width;
		int height;
		int[,] stacks;
		Color[,] colours;
		public BoardContainer()
        {
        }
		public void loadCurrentGrid()
		{
		}
	}

	public void saveState() {
	}

	public void clearState() {
	}

	public void loadState() {
	}

    [Serializable]
    public class LocalStatistics
    {
        public long firstTimeStamp;
        public long lastTimeStamp;

        public int totalGamesPlayed;
        public Dictionary<string, int> gamesPlayed = new Dictionary<string, int>();

        public bool reportedRetention2nd;
        public bool reportedRetention24h;
        public bool reportedRetention7d;
        public bool reportedRetention30d;
    }

    public void saveStatistics()
    {
        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(getStatsFileName());
            bf.Serialize(file, stats);
            file.Close();
        }
        catch (Exception e)
        {
            Debug.Log("Exception saving statistics " + e);
            Globals.instance.analyticsController.reportException("SaveStatistics", false);
        }
    }

    public void loadStatistics()
    {
        if (File.Exists(getStatsFileName()))
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                using FileStream file = File.Open(getStatsFileName(), FileMode.Open);
                stats = (LocalStatistics)bf.Deserialize(file);
                file.Close();
            }
            catch (Exception e)
            {
                Debug.Log("Exception loading statistics " + e);
                // An unreadable file is replaced with new statistics whose first timestamp is now,
                // as if played for the first time.
                stats = new LocalStatistics();
                stats.firstTimeStamp = DateTime.UtcNow.Ticks;
                Globals.instance.analyticsController.reportException("LoadStatistics", false);
            }
        }
        else
        {
            stats = new LocalStatistics();
            stats.firstTimeStamp = DateTime.UtcNow.Ticks;
        }
    }
}
