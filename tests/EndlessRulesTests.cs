using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Rules of the endless (classic) game: the strike multiplier, toxic cans and the best score.
public class EndlessRulesTests
{
	public EndlessRulesTests()
	{
		Fresh.Start();
		Fresh.Boot();
		// World 1's sixty stars have opened its endless game.
		GameSettings.instance.worldSettings[0].unlockedEndless = true;
	}

	// After a cleared level, plays until the next one's balls wait on the platform.
	static void NextLevel()
	{
		Assert.True(Player.WaitFor(() => GameStatusSingleplayer.isLoading), "no next level");
		Assert.True(Player.WaitFor(() => !GameStatusSingleplayer.isLoading && MenuManager.instance.IsInputEnabled()
			&& GameStatusSingleplayer.instance.GetBallsOnPlatform() > 0, 20), "the next level did not start");
	}

	// A can that must not be hit, added to the level as its designer places one.
	static Puszka ToxicCan()
	{
		GameObject go = new GameObject("Toxic");
		go.AddComponent<Rigidbody>();
		Puszka can = go.AddComponent<Puszka>();
		can.type = DynamicObjectType.Toxic;
		can.isRequired = false;
		Host.Step();
		return can;
	}

	[Fact]
	public void StrikesRaiseTheMultiplierUpToNineAndCansCountByIt()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel(ButtonType.Classic);
		int score = 0;
		for (int level = 1; level <= 10; level++)
		{
			Assert.Equal(Math.Min(level, 9), game.scoreMultiplier);
			score += Fresh.Knock(Fresh.Throw(), Fresh.RequiredCans()) * game.scoreMultiplier;
			Assert.Equal(score, game.cansClassic);
			NextLevel();
		}
		Fresh.Throw();
		Fresh.Knock(Fresh.Throw(), Fresh.RequiredCans());
		NextLevel();
		Assert.Equal(1, game.scoreMultiplier);
	}

	[Fact]
	public void ToxicCanCostsAWaitingBallInTheEndlessGame()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel(ButtonType.Classic);
		Puszka toxic = ToxicCan();
		Ball[] waiting = game.GetRegisteredObjects().OfType<Ball>().ToArray();
		Player.Fall(toxic.gameObject);
		Host.Step();
		Assert.Equal(4, game.GetBalls());
		Assert.True(Assert.Single(waiting, b => !b).toxicFail);
	}

	// Upgraded in the shop, the balls on the platform are new ones; the toxic can takes one of them, not a replaced one.
	[Fact]
	public void ToxicCanCostsAWaitingBallAfterTheBallsWereUpgraded()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel(ButtonType.Classic);
		GameSettings.instance.cansTotal = 500;
		Player.Tap(UnityEngine.Object.FindObjectsOfType(typeof(MenuButton)).Cast<MenuButton>()
			.First(b => b.activateMenu && b.activateMenu.menuType == MenuType.GUIBalls));
		Fresh.Wait(MenuType.GUIBalls);
		Player.Tap(Player.Button(ButtonType.UpgradeBall));
		Assert.True(Player.WaitFor(() => !game.IsPaused() && MenuManager.instance.IsInputEnabled()), "the game stayed paused");
		Host.Step();
		Ball[] waiting = game.GetRegisteredObjects().OfType<Ball>().Where(b => b).ToArray();
		Assert.Equal(3, waiting.Length);
		Player.Fall(ToxicCan().gameObject);
		Host.Step();
		Assert.Equal(4, game.GetBalls());
		Assert.True(Assert.Single(waiting, b => !b).toxicFail);
		Host.Run(1);
		Assert.Equal(3, game.GetBallsOnPlatform());
		Fresh.NoExceptions();
	}

	[Fact]
	public void ToxicCanCostsNoBallInANormalGame()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		Player.Fall(ToxicCan().gameObject);
		Host.Step();
		Assert.Equal(3, game.GetBalls());
		Assert.Equal(3, game.GetBallsOnPlatform());
	}

	[Fact]
	public void BestIsKeptOnlyWhenBeatenAndSentToTheWorldsBoard()
	{
		Fresh.EnterLevel(ButtonType.Classic);
		int cans = Fresh.Knock(Fresh.Throw(), Fresh.RequiredCans());
		EndRun();
		Assert.Equal(cans, GameSettings.instance.GetScoreClassic());
		Assert.Equal(cans, GameCenterBinding.scores.Single(s => s.category == "CK3_ScoreClassic1").value);
		Fresh.Restart();
		Fresh.Boot();
		Fresh.EnterLevel(ButtonType.Classic);
		EndRun();
		Assert.Equal(cans, GameSettings.instance.GetScoreClassic());
	}

	// The player throws every ball away until the endless game's end screen shows.
	static void EndRun()
	{
		GameStatusSingleplayer game = GameStatusSingleplayer.instance;
		while (game.GetBalls() > 0)
			Fresh.Throw();
		Assert.True(Player.WaitFor(() => MenuManager.instance.currentMenu == game.guiClassic, 20), "no end screen");
	}
}
