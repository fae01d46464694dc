using System.Linq;
using UnityEngine;
using Xunit;

// Rules of the level session's screens, each played from a fresh device.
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
}
