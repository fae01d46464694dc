using System.Linq;
using UnityEngine;
using Xunit;

// Rules of the level session's screens and its audience, each played from a fresh device.
public class GameplayRulesTests
{
	public GameplayRulesTests()
	{
		Fresh.Start();
	}

	// The endless game's end screen shows the rival's photo of its own and leaves the HUD's copy of the same photo alone.
	[Fact]
	public void ClassicEndScreenKeepsTheHudsRivalPhoto()
	{
		GameCenterBinding.localPlayerPhoto = new byte[] { 1, 2, 3 };
		GameCenterBinding.scores.Add(new GameCenterScore { category = "CK3_ScoreClassic1", playerId = "G:1", alias = "Player", value = 100 });
		Fresh.Boot();
		GameSettings.instance.worldSettings[0].unlockedEndless = true;
		GameStatusSingleplayer game = Fresh.EnterLevel(ButtonType.Classic);
		Fresh.Knock(Fresh.Throw(), Fresh.RequiredCans()[0]);
		Assert.Equal("G:1", MenuManager.instance.scoreToBeatPlayerId);
		Texture hudPhoto = MenuManager.instance.scoreToBeatAvatar.material.mainTexture;
		Assert.True(hudPhoto && hudPhoto != MenuManager.instance.scoreToBeatDefaultTexture);

		while (game.GetBalls() > 0)
			Fresh.Throw();
		Assert.True(Player.WaitFor(() => MenuManager.instance.currentMenu == game.guiClassic, 20), "no end screen");
		GuiClassicFinished screen = game.guiClassic.GetComponent<GuiClassicFinished>();
		Assert.Equal("Player", screen.toBeatNameText.text);
		Assert.True(screen.scoreToBeatAvatar.material.mainTexture);
		Assert.True(hudPhoto);
		Assert.Equal(hudPhoto, MenuManager.instance.scoreToBeatAvatar.material.mainTexture);
		Fresh.NoExceptions();
	}

	// A lost level's audience: an "ooh" (and an achievement) with one can left standing, a sigh with more left.
	[Fact]
	public void AudienceOohsAtALevelLostByOneCanAndSighsAtOneLostByMore()
	{
		Fresh.Boot();
		GameStatusSingleplayer game = Fresh.EnterLevel();
		AudioSource audience = game.transform.Find("audience_addon").audio;
		foreach (int left in new[] { 1, 2 })
		{
			Fresh.Knock(Fresh.Throw(), Fresh.RequiredCans().Skip(left).ToArray());
			Fresh.Throw();
			Fresh.Throw();
			Fresh.Wait(MenuType.GUIFailed);
			Assert.Equal(left == 1 ? "AudienceOhh" : "AudienceSigh", audience.clip.name);
			Assert.True(GameCenterBinding.achievements.ContainsKey("CK3_G4"));
			Player.Tap(Player.Button(ButtonType.Restart));
			Assert.True(Player.WaitFor(() => MenuManager.instance && MenuManager.instance.IsInputEnabled() && game.GetBallsOnPlatform() == 3, 30),
				"the level did not restart");
		}
		Fresh.NoExceptions();
	}
}
