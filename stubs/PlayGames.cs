// Stand-in for the Google Play Games plug-in. Sign-in is a service that is not rebuilt: the user
// is signed in at once, and the scores and achievements reported are kept for this run, printed as
// they arrive and again when the achievements or leaderboards screen is asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}

	public enum ResponseStatus { Success }
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class TurnBasedMatch
	{
	}

	public class Invitation
	{
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
		readonly List<string> achievements = new List<string>();

		public static PlayGamesPlatform Instance { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			Instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return this; } }

		public void Authenticate(Action<bool> callback)
		{
			Console.WriteLine("Play Games: signed in");
			callback(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Console.WriteLine("Play Games: achievement " + achievementID + " " + progress + "%");
			if (progress >= 100 && !achievements.Contains(achievementID)) {
				achievements.Add(achievementID);
			}
			callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("Play Games: score " + score + " on " + board);
			if (!bestScores.ContainsKey(board) || bestScores[board] < score) {
				bestScores[board] = score;
			}
			callback(true);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("Play Games achievements: " + string.Join(", ", achievements));
		}

		public void ShowLeaderboardUI()
		{
			Console.WriteLine("Play Games leaderboards: " + string.Join(", ", bestScores.Select(s => s.Key + " " + s.Value)));
		}
	}
}
