// Stand-in for the Prime31 GameCenter plugin (a sign-in service): always available, authenticateLocalPlayer signs the
// local player in; reported scores and achievements are kept in memory and answered through GameCenterManager's events
// (raised at once). Boards/achievement screens shown and challenges issued are recorded and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public enum GameCenterLeaderboardTimeScope { AllTime }

public class GameCenterPlayer
{
	public string playerId;
	public string alias;
}

public class GameCenterScore
{
	public string category;
	public string playerId;
	public string alias;
	public long value;
}

public class GameCenterAchievement
{
	public string identifier;
	public bool completed;
}

public static class GameCenterManager
{
	public static Action playerAuthenticated;
	public static Action<string> profilePhotoLoaded;
	public static Action<string> profilePhotoFailed;
	public static Action<List<GameCenterPlayer>> playerDataLoaded;
	public static Action<string> loadPlayerDataFailed;
	public static Action<List<GameCenterScore>> scoresLoaded;
	public static Action<string> retrieveScoresFailed;
	public static Action<List<GameCenterAchievement>> achievementsLoaded;
	public static Action<string> loadAchievementsFailed;
}

public static class GameCenterBinding
{
	// Host side: the service's state, settable before or during a run.
	public static bool available = true;
	public static bool signedIn;
	public static GameCenterPlayer localPlayer = new GameCenterPlayer { playerId = "G:1", alias = "Player" };
	public static byte[] localPlayerPhoto;
	public static List<GameCenterPlayer> friends = new List<GameCenterPlayer>();
	public static List<GameCenterScore> scores = new List<GameCenterScore>();
	public static Dictionary<string, float> achievements = new Dictionary<string, float>();
	public static List<string> shown = new List<string>();
	public static List<(long score, string leaderboardId, string[] playerIds)> challenges = new List<(long, string, string[])>();

	public static bool isGameCenterAvailable() { return available; }

	public static bool isPlayerAuthenticated() { return signedIn; }

	public static string playerIdentifier() { return signedIn ? localPlayer.playerId : null; }

	/// <summary>
	/// Signs in at once and raises playerAuthenticated before returning; the real plugin shows the
	/// Game Center sign-in and reports back later through the manager's events.
	/// </summary>
	public static void authenticateLocalPlayer()
	{
		if(!available)
			return;
		signedIn = true;
		GameCenterManager.playerAuthenticated?.Invoke();
	}

	public static void loadProfilePhotoForLocalPlayer()
	{
		if(localPlayerPhoto == null) {
			GameCenterManager.profilePhotoFailed?.Invoke("no photo");
			return;
		}
		string path = Path.Combine(Path.GetTempPath(), localPlayer.playerId.Replace(":", string.Empty) + ".png");
		File.WriteAllBytes(path, localPlayerPhoto);
		GameCenterManager.profilePhotoLoaded?.Invoke(path);
	}

	/// <summary>
	/// Both image flags are ignored and the list arrives synchronously; the real plugin loads
	/// friends, and their photos when asked, from the server.
	/// </summary>
	public static void retrieveFriends(bool loadProfileImages, bool loadLargeImages)
	{
		GameCenterManager.playerDataLoaded?.Invoke(new List<GameCenterPlayer>(friends));
	}

	public static void reportScore(long score, string leaderboardId)
	{
		GameCenterScore mine = scores.Find(s => s.category == leaderboardId && s.playerId == localPlayer.playerId);
		if(mine == null)
			scores.Add(new GameCenterScore { category = leaderboardId, playerId = localPlayer.playerId, alias = localPlayer.alias, value = score });
		else
			mine.value = Math.Max(mine.value, score);
		Console.WriteLine("[GameCenter] score " + score + " reported to " + leaderboardId);
	}

	public static void retrieveScores(bool friendsOnly, GameCenterLeaderboardTimeScope timeScope, int start, int end, string leaderboardId)
	{
		List<GameCenterScore> board = scores
			.Where(s => s.category == leaderboardId && (!friendsOnly || s.playerId == localPlayer.playerId || friends.Exists(f => f.playerId == s.playerId)))
			.OrderByDescending(s => s.value)
			.Skip(start - 1).Take(end - start + 1).ToList();
		GameCenterManager.scoresLoaded?.Invoke(board);
	}

	public static void reportAchievement(string identifier, float percent)
	{
		achievements.TryGetValue(identifier, out float old);
		achievements[identifier] = Math.Max(old, percent);
		Console.WriteLine("[GameCenter] achievement " + identifier + " " + percent + "%");
	}

	public static void getAchievements()
	{
		if(!signedIn) {
			GameCenterManager.loadAchievementsFailed?.Invoke("not authenticated");
			return;
		}
		GameCenterManager.achievementsLoaded?.Invoke(achievements.Select(a => new GameCenterAchievement { identifier = a.Key, completed = a.Value >= 100f }).ToList());
	}

	public static void resetAchievements()
	{
		if(signedIn)
			achievements.Clear();
	}

	/// <summary>
	/// Empty here; in the real plugin this turns on the system banner shown when an achievement
	/// completes.
	/// </summary>
	public static void showCompletionBannerForAchievements()
	{
	}

	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId)
	{
		shown.Add("leaderboard " + leaderboardId);
		Console.WriteLine("[GameCenter] show leaderboard " + leaderboardId);
	}

	public static void showAchievements()
	{
		shown.Add("achievements");
		Console.WriteLine("[GameCenter] show achievements");
	}

	/// <summary>
	/// The message and context are dropped and nothing is sent; the real call delivers the
	/// challenge and its message to the listed players.
	/// </summary>
	public static void issueScoreChallenge(long score, long context, string leaderboardId, string[] playerIds, string message)
	{
		challenges.Add((score, leaderboardId, playerIds));
		Console.WriteLine("[GameCenter] challenge " + score + " on " + leaderboardId + " to " + string.Join(", ", playerIds));
	}
}
