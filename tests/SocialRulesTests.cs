/*
 * Checks the service rules through the game's own calls: each test boots a fresh game, sets
 * counters or scores directly, then reads what the Game Center, alert and share bindings recorded.
 * Achievement progress goes out on SwitchAway's pause and resume, and Fresh.Restart with Boot
 * checks what survives a new launch.
 */
using UnityEngine;
using Xunit;

// Rules of the services: achievement progress and completion, challenges per board, the share reward.
public class SocialRulesTests
{
	/// <summary>
	/// Runs before every test, because xUnit creates a new instance for each one.
	/// </summary>
	public SocialRulesTests() { Fresh.Start(); }

	static GameSettings Settings { get { return GameSettings.instance; } }

	// The player switches away from the app and back: counters are saved and achievement progress sent.
	static void SwitchAway()
	{
		Host.Pause(true);
		Host.Pause(false);
	}

	[Fact]
	public void AchievementProgressIsSentInPercentAndCompletionOnce()
	{
		Fresh.Boot();
		Achievements.instance.CansKnocked = 25;
		Achievements.instance.SpeedyNo = 10;
		Assert.Empty(GameCenterBinding.achievements);
		SwitchAway();
		Assert.Equal(25f, GameCenterBinding.achievements["CK3_S1"]);
		Assert.Equal(1f, GameCenterBinding.achievements["CK3_S2"]);
		Assert.Equal(20f, GameCenterBinding.achievements["CK3_SG1"]);
		Assert.False(GameCenterBinding.achievements.ContainsKey("CK3_SG2"));
		Achievements.instance.CansKnocked = 100;
		// Reaching 100 on CK3_S1 is reported at once, with no switch away.
		Assert.Equal(100f, GameCenterBinding.achievements["CK3_S1"]);
		// From here on, any further report of CK3_S1 would show in the service again.
		GameCenterBinding.achievements.Remove("CK3_S1");
		Achievements.instance.CansKnocked = 150;
		SwitchAway();
		Fresh.Restart();
		Fresh.Boot();
		// The count resumes from the saved 150, so 200 cans show as 8 on CK3_S2, while the
		// completed CK3_S1 is not sent again.
		Achievements.instance.CansKnocked += 50;
		SwitchAway();
		Assert.False(GameCenterBinding.achievements.ContainsKey("CK3_S1"));
		Assert.Equal(8f, GameCenterBinding.achievements["CK3_S2"]);
	}

	[Fact]
	public void ChallengeGoesToFriendsBelowTheScoreAndIsRecordedPerBoard()
	{
		GameCenterBinding.friends.Add(new GameCenterPlayer { playerId = "G:2", alias = "Ahead" });
		GameCenterBinding.friends.Add(new GameCenterPlayer { playerId = "G:3", alias = "Behind" });
		GameCenterBinding.scores.Add(new GameCenterScore { category = "CK3_ScoreGlobal", playerId = "G:2", alias = "Ahead", value = 9000 });
		Fresh.Boot();
		// Recalculating stats with the new score raises the challenge alert, and the ID_SYS_004
		// button confirms it; only the friend not already above 5000 is asked.
		Settings.SetLevelScore(5000);
		Settings.RecalcStats();
		EtceteraManager.ClickAlertButton(LocalizationManager.singleton.GetText("ID_SYS_004"));
		var challenge = Assert.Single(GameCenterBinding.challenges);
		Assert.Equal((5000L, "CK3_ScoreGlobal"), (challenge.score, challenge.leaderboardId));
		Assert.Equal(new[] { "G:3" }, challenge.playerIds);
		GameCenterWrapper gc = GameCenterWrapper.instance;
		Assert.True(gc.isChallengeSent(5000, "CK3_ScoreGlobal"));
		Assert.False(gc.isChallengeSent(5001, "CK3_ScoreGlobal"));
		Assert.False(gc.isChallengeSent(5000, "CK3_ScoreClassic1"));
		// A score of 0 counts as already sent, even on a board with no challenge.
		Assert.True(gc.isChallengeSent(0, "CK3_ScoreClassic1"));
	}

	[Fact]
	public void ShareRewardIsGivenOnce()
	{
		Fresh.Boot();
		SocialManager.singleton.LaunchTwitter("text");
		TwitterManager.CompleteTweetSheet(false);
		// A cancelled tweet gives no cans.
		Assert.Equal(0, Settings.cansTotal);
		SocialManager.singleton.LaunchTwitter("text");
		TwitterManager.CompleteTweetSheet(true);
		Assert.Equal(Settings.twitterCans, Settings.cansTotal);
		Fresh.Restart();
		Fresh.Boot();
		SocialManager.singleton.LaunchFacebook("text");
		FacebookManager.CompleteComposer(true);
		// After a new launch, a completed Facebook share adds nothing, so the reward is paid once
		// across both services.
		Assert.Equal(Settings.twitterCans, Settings.cansTotal);
	}
}
