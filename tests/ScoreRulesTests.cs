/*
 * Checks a level's scoring: star thresholds, perfect levels, bests that only rise, and the balls
 * and time bonuses with speedy. Each test starts fresh and booted in the constructor. KnockAll
 * throws a single ball and knocks down the required cans, which wins the level; SuccessScreen then
 * waits for the success menu and returns it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Rules of a level's score: stars by thresholds, perfect levels, bests only rising, balls and time bonuses, speedy.
public class ScoreRulesTests
{
	public ScoreRulesTests()
	{
		Fresh.Start();
		Fresh.Boot();
	}

	static GameSettings Settings { get { return GameSettings.instance; } }

	// A ball thrown, then the level's required cans knocked off, the last one after a wait.
	static void KnockAll(float waitBeforeLastCan = 0)
	{
		Ball ball = Fresh.Throw();
		Puszka[] cans = Fresh.RequiredCans();
		Fresh.Knock(ball, cans.SkipLast(1).ToArray());
		// Time runs before the last can, so the finish time can pass the level's time limit.
		Host.Run(waitBeforeLastCan);
		Fresh.Knock(ball, cans.Last());
	}

	static GuiSuccess SuccessScreen()
	{
		Fresh.Wait(MenuType.GUISuccess);
		return MenuManager.instance.currentMenu.GetComponent<GuiSuccess>();
	}

	[Fact]
	public void StarsFollowTheLevelsThresholds()
	{
		LevelConfig config = Fresh.EnterLevel().levelConfig;
		Assert.Equal(0, config.CheckStars(config.starScore1 - 1));
		Assert.Equal(1, config.CheckStars(config.starScore1));
		Assert.Equal(2, config.CheckStars(config.starScore2));
		Assert.Equal(3, config.CheckStars(config.starScore3));
	}

	[Fact]
	public void PerfectLevelCountsThreeStars()
	{
		// A value of 4 marks the level perfect but still counts as 3 stars.
		Settings.SetLevelStars(4);
		Settings.RecalcStars();
		Assert.True(Settings.GetLevelPerfect(0));
		Assert.Equal(3, Settings.GetLevelStars(0));
		Assert.Equal(3, Settings.GetWorldStars(0));
	}

	[Fact]
	public void LevelScoreAndStarsOnlyRise()
	{
		Settings.SetLevelScore(5000);
		Settings.SetLevelStars(3);
		Settings.SetLevelScore(3000);
		Settings.SetLevelStars(1);
		Assert.Equal(5000, Settings.GetLevelScore(0));
		Assert.Equal(3, Settings.GetLevelStars(0));
	}

	[Fact]
	public void QuickWinEarnsBallsAndTimeBonusesAndSpeedy()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		LevelConfig config = game.levelConfig;
		KnockAll();
		GuiSuccess screen = SuccessScreen();
		// This is the remaining time times the bonus per second. Example: a time limit of 60, an
		// end at 12 and a timeBonus of 3000 give 48 × 50 = 2400.
		int timeBonus = (int)((config.timeLimit - game.GameEndTime()) * (Settings.timeBonus / config.timeLimit));
		// Each ball left is worth 1000, and two remain, giving "2000".
		int total = game.GetScore() + 2 * 1000 + timeBonus;
		Assert.Equal(2, game.GetBalls());
		Assert.Equal("2000", screen.ballsBonusText.text);
		Assert.Equal(timeBonus.ToString(), screen.timeBonusText.text);
		Assert.True(timeBonus >= config.speedyScore);
		Assert.True(Settings.GetLevelSpeedy(0));
		Assert.Equal(total, Settings.GetLevelScore(0));
		Assert.Equal(3, Settings.GetLevelStars(0));
	}

	[Fact]
	public void WinAfterTheTimeLimitGetsNoTimeBonusNorSpeedy()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		// The last can falls a second past the limit, so the remaining time is not positive and
		// the time bonus is 0.
		KnockAll(game.levelConfig.timeLimit + 1);
		GuiSuccess screen = SuccessScreen();
		Assert.Equal("0", screen.timeBonusText.text);
		Assert.False(Settings.GetLevelSpeedy(0));
		Assert.Equal(game.GetScore() + 2000, Settings.GetLevelScore(0));
		// Without the time bonus the score reaches only two stars.
		Assert.Equal(2, Settings.GetLevelStars(0));
	}
}
