using UnityEngine;
using Xunit;

// Rules that the menu jobs rest on: navigation, world and level select, the unlock announced after a level, world unlock.
public class MenuRulesTests
{
	public MenuRulesTests()
	{
		Fresh.Start();
		Fresh.Boot();
	}

	static MenuManager Menu { get { return MenuManager.instance; } }

	// 27 stars saved in world 1's levels 2-10; winning level 1 with 3 more opens world 2 (30 stars). Quit on the success screen
	// shows the announcement; its Back goes to the menu's level select, whose Back explodes world 2's padlock.
	[Fact]
	public void WorldUnlockedByALevelIsAnnouncedThenItsPadlockExplodes()
	{
		GameSettings s = GameSettings.instance;
		s.selectedWorld = 0;
		for (s.selectedLevel = 1; s.selectedLevel < 10; s.selectedLevel++)
		{
			s.UnlockLevel();
			s.SetLevelScore(4000);
			s.SetLevelStars(3);
		}
		s.RecalcStats();
		Fresh.WinLevel();
		Player.Tap(Player.Button(ButtonType.Quit));
		Fresh.Wait(MenuType.GUIUnlocked, 5);
		GuiCongratulations shown = Menu.currentMenu.GetComponent<GuiCongratulations>();
		Assert.True(shown.unlockWorld.activeSelf && !shown.unlockEndless.activeSelf, "world 2's unlock not announced");
		Assert.Equal(s.GetFullName(1), shown.unlockWorldNameText.text);

		Player.Tap(Player.Button(ButtonType.Back));
		Fresh.Wait(MenuType.SelectLevel);
		MenuWorld world = Menu.worldSelector.GetComponentsInChildren<MenuWorld>(true)[1];
		Rigidbody shackle = world.padlockDest.GetComponentsInChildren<Rigidbody>(true)[0];
		Player.Tap(Player.Button(ButtonType.Back));
		Assert.True(Player.WaitFor(() => !shackle.isKinematic && shackle.velocity != Vector3.zero), "world 2's padlock did not explode");
		Assert.True(Player.WaitFor(() => Menu.IsInputEnabled() && s.selectedWorld == 1
			&& Mathf.Abs(Menu.guiCamera.transform.position.x - Scenes.WorldStep) < 0.05f), "world 2 not selected, or input not back");
		Assert.Equal(0, PlayerPrefs.GetInt("UnlockWorld"));
		Fresh.NoExceptions();
	}
}
