/*
 * Plays each menu job from boot as the player or host would, and checks what the screen shows and
 * what the settings hold. The constructor resets the state, and xUnit builds a new instance for
 * each test, so every test starts fresh. Most tests boot and then seed progress through Win, which
 * writes levels through GameSettings' selected world and level. They then tap buttons through
 * Player and wait on menus through Fresh, Settle or Player.WaitFor. Each test ends with
 * Fresh.NoExceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The menu jobs, each played from its start as the player or the host does.
public class MenuJobTests
{
	/// <summary>
	/// xUnit makes a new instance per test, so this reset runs before every test.
	/// </summary>
	public MenuJobTests() { Fresh.Start(); }

	static MenuManager Menu { get { return MenuManager.instance; } }

	// Levels of a world won in turn as the success screen stores them (next level unlocked, score, stars), then the endless
	// unlock checked.
	static void Win(int world, int score, params int[] stars)
	{
		GameSettings s = GameSettings.instance;
		s.selectedWorld = world;
		// Example: Win(0, 1000, 3, 2) writes levels 0 and 1 with 3 and 2 stars at 1000 each, so
		// the totals are 5 stars and 2000 score, as InfoScreenJob expects.
		for (int level = 0; level < stars.Length; level++)
		{
			// A zero leaves that level unwritten, so later levels can be won without it.
			if (stars[level] == 0)
				continue;
			// UnlockLevel and the setters act on the selected level, so it is set before them.
			s.selectedLevel = level;
			s.UnlockLevel();
			s.SetLevelScore(score);
			s.SetLevelStars(stars[level]);
		}
		// The totals are recalculated once, after every level is stored, so the endless check
		// below sees the full world count.
		s.RecalcStats();
		s.CheckEndlessUnlocked();
	}

	// Plays until the menu takes input, and still does half a second later (a world plate counting up its stats holds input).
	static void Settle(MenuType menu)
	{
		Fresh.Wait(menu);
		// The condition is never true, so this only plays half a second. The second Wait fails if
		// input was held again meanwhile.
		Player.WaitFor(() => false, 0.5f);
		Fresh.Wait(menu);
	}

	// The camera pivot stands in front of the menu.
	static void AssertCameraAt(MenuObject menu)
	{
		// Only x and y are compared, because the camera keeps its own depth in front of the menu.
		Vector3 cam = Menu.guiCamera.transform.position, at = menu.transform.position;
		Assert.True(Mathf.Abs(cam.x - at.x) < 0.01f && Mathf.Abs(cam.y - at.y) < 0.01f, "camera at " + cam + ", not at the " + menu.menuType + " menu");
	}

	// The camera stands before the world's plate, and the world is selected.
	static bool AtWorld(int world)
	{
		// World plates stand Scenes.WorldStep apart along x: world index 1 is at x = WorldStep.
		return Mathf.Abs(Menu.guiCamera.transform.position.x - world * Scenes.WorldStep) < 0.05f && GameSettings.instance.selectedWorld == world;
	}

	[Fact]
	public void BootJob()
	{
		// The scenes are registered before Host can load "Boot".
		Scenes.Register();
		Host.LoadScene("Boot");
		GUITexture splash = ((SplashTexture)Object.FindObjectOfType(typeof(SplashTexture))).texture.guiTexture;
		// The splash counts as faded once its alpha falls below half.
		Assert.True(Player.WaitFor(() => splash.color.a < 0.5f), "the splash did not fade out");
		Assert.Equal("Menu", Application.loadedLevelName);
		Fresh.Wait(MenuType.Main);
		// Unity's bool operator on GameObject makes this true once no "Loader" object is found.
		Assert.True(Player.WaitFor(() => !GameObject.Find("Loader")), "the loader stayed");
		Assert.NotNull(EtceteraBinding.reviewUrl);
		Assert.True(Preloader.isFinished);
		Assert.NotEmpty(LocalizationManager.singleton.font.requestedCharacters);
		Assert.True(Menu.audio.isPlaying, "no menu music");
		Fresh.NoExceptions();
	}

	[Fact]
	public void MenuNavigationJob()
	{
		Fresh.Boot();
		// One level of world 0 is won with three stars.
		Win(0, 1000, 3);
		Transform background = GameObject.Find("BackgroundCamera").transform, cam = Camera.main.transform;
		// These positions are taken before the tap, so the camera's move can be measured against
		// them.
		Vector3 backgroundAt = background.position, camAt = cam.position;
		Player.Tap(Player.Button(ButtonType.Play));
		Settle(MenuType.SelectWorld);
		AssertCameraAt(Menu.worldSelector);
		// The background's camera went a tenth of the menu camera's way, and kept its own depth.
		Assert.True(Vector3.Distance(backgroundAt + (cam.position - camAt) * 0.1f, background.position) < 0.01f
			&& Mathf.Abs(background.position.z + 10) < 0.01f, "the background camera is at " + background.position);
		// The home icon is kept now, because it is tapped after returning from level select.
		MenuBack home = Menu.worldSelector.slider.homeIcon;
		Assert.True(home.button.gameObject.activeSelf, "OnFadeIn did not show the home button");
		Player.Tap(Player.Button(ButtonType.World, 1));
		Fresh.Wait(MenuType.SelectLevel);
		AssertCameraAt(Menu.levelSelector);
		GuiStar star = Menu.levelSelector.GetComponentInChildren<MenuLevel>().stars[0];
		Assert.True(Player.WaitFor(() => star.on.gameObject.activeSelf), "OnFadeIn did not show the level's stars");
		Player.Tap(Player.Button(ButtonType.Back));
		Fresh.Wait(MenuType.SelectWorld);
		// This is checked after the Wait, once the menu has faded out.
		Assert.False(star.on.gameObject.activeSelf, "OnFadeOut did not put the level's stars off");
		Assert.False(Menu.levelSelector.gameObject.activeSelf);
		Player.Tap(home.button);
		Fresh.Wait(MenuType.Main);
		AssertCameraAt(Menu.mainMenu);

		Player.Tap(Player.Button(ButtonType.Options));
		Fresh.Wait(MenuType.Options);
		AssertCameraAt(Menu.currentMenu);
		// The credits' height before a one-second wait. It must rise by more than half a unit to
		// count as scrolling.
		float y = Menu.credits.transform.position.y;
		Player.WaitFor(() => false, 1);
		Assert.True(Menu.credits.transform.position.y > y + 0.5f, "the credits did not scroll");
		MenuCan can = Menu.credits.GetComponent<MenuScroll>().cans[0];
		// A swipe with no movement acts as a tap on the can.
		Player.Swipe(can.gameObject, Camera.main, Vector2.zero, 0);
		// A pushed can has left its parent and moves forward along z.
		Assert.True(can.rigidbody.velocity.z > 1 && can.transform.parent == null, "the tapped can was not pushed");
		// A 200-pixel drag to the left on the "Drag" object leaves the options for the main menu.
		Player.Swipe(GameObject.Find("Drag"), Camera.main, new Vector2(-200, 0), 4);
		Fresh.Wait(MenuType.Main);
		AssertCameraAt(Menu.mainMenu);
		Fresh.NoExceptions();
	}

	[Fact]
	public void WorldSelectJob()
	{
		// The friend and score are added before boot so the menu can find them when it starts.
		GameCenterBinding.friends.Add(new GameCenterPlayer { playerId = "G:2", alias = "Rival" });
		GameCenterBinding.scores.Add(new GameCenterScore { category = "CK3_ScoreClassic1", playerId = "G:2", alias = "Rival", value = 9000 });
		Fresh.Boot();
		// Twenty levels at three stars give 60 stars and 20 × 1000 = 20000 score.
		Win(0, 1000, Enumerable.Repeat(3, 20).ToArray());
		Player.Tap(Player.Button(ButtonType.Play));
		MenuWorld[] worlds = Menu.worldSelector.GetComponentsInChildren<MenuWorld>();
		Assert.Equal(new[] { "0/60", "0" }, new[] { worlds[0].stars.text, worlds[0].score.text });
		Assert.True(Player.WaitFor(() => worlds[0].stars.text == "60/60" && worlds[0].score.text == "20000" && Menu.IsInputEnabled()),
			"world 1's stars and score did not count up to 60/60 and 20000");
		Assert.Equal(new[] { "Rival", "9000" }, new[] { worlds[0].scoreToBeatNick.text, worlds[0].scoreToBeatValue.text });
		Assert.True(worlds[0].buttons[1].gameObject.activeSelf && !worlds[0].padlockEndless.activeSelf, "endless still locked at 60 stars");
		// World 2 opens at 30 stars, which 60 passes. Its endless stays closed because world 2 has
		// no stars.
		Assert.True(!worlds[1].buttons[0].locked && !worlds[1].buttons[1].gameObject.activeSelf, "world 2 not open at 30 stars, or its endless open");
		Assert.True(worlds[2].buttons[0].locked && worlds[2].padlock.activeSelf, "world 3 open without 70 stars");
		// This shows stars still missing for world 3: 70 needed minus 60 won = 10.
		Assert.Equal("10", worlds[2].required.text);

		// Dot 2 leads to world index 1, which AtWorld(1) checks.
		Player.Tap(Player.Button(ButtonType.Dot, 2));
		Assert.True(Player.WaitFor(() => AtWorld(1)), "the dot did not move to world 2");
		// A 300-pixel drag to the left starting on world 2's plate moves on one world, to index 2.
		Player.Swipe(worlds[1].stars.gameObject, Camera.main, new Vector2(-300, 0), 6);
		Assert.True(Player.WaitFor(() => AtWorld(2)), "the drag did not move to world 3");
		Assert.True(Player.WaitFor(() => Mathf.Abs(MenuLight.instance.light.intensity - 2) < 0.01f, 3), "the light did not take world 3's intensity");
		Fresh.NoExceptions();
	}

	[Fact]
	public void LevelSelectJob()
	{
		Fresh.Boot();
		// Fresh.WinLevel plays a level through to its success screen.
		Fresh.WinLevel();
		Player.Tap(Player.Button(ButtonType.Quit));
		// Menu is checked first: while the menu scene loads, the instance may be missing, and
		// Unity's bool operator treats it as false.
		Assert.True(Player.WaitFor(() => Menu && Menu.currentMenu == Menu.levelSelector, 30), "no level select after the level");
		MenuLevel[] tiles = Menu.levelSelector.GetComponentsInChildren<MenuLevel>();
		GameObject[] on = tiles[0].stars.Select(star => star.on.gameObject).ToArray();
		Assert.True(Player.WaitFor(() => on[0].activeSelf), "level 1's first new star was not revealed");
		// While the first star is already on, the third must still be off. This proves the stars
		// appear one after another.
		Assert.False(on[2].activeSelf, "level 1's new stars were not revealed in turn");
		// Waiting for input lets the reveal finish before every star is checked.
		Fresh.Wait(MenuType.SelectLevel);
		Assert.True(Player.WaitFor(() => on.All(o => o.activeSelf) && tiles[0].speedySticker.renderer.enabled), "level 1's stars and speedy badge not shown");

		Player.Tap(Player.Button(ButtonType.Back));
		Settle(MenuType.SelectWorld);
		Player.Tap(Player.Button(ButtonType.World, 1));
		Fresh.Wait(MenuType.SelectLevel);
		Assert.True(on.All(o => o.activeSelf) && tiles[0].speedySticker.renderer.enabled, "level 1's stars and speedy badge not shown again");
		Assert.False(tiles[1].stars[0].on.gameObject.activeSelf || tiles[1].speedySticker.renderer.enabled);
		// Winning level 1 unlocks level 2 only, so of the first three tiles only the third is
		// locked.
		Assert.Equal(new[] { false, false, true }, tiles.Take(3).Select(t => t.GetComponent<MenuButton>().locked));
		Assert.True(tiles[2].GetComponent<MenuButton>().lockIcon.activeSelf && !tiles[2].stars[0].gameObject.activeSelf);
		Assert.Equal(new[] { GameSettings.instance.GetLevelScore(0).ToString(), "0" }, tiles.Take(2).Select(t => t.score.text));
		Player.Tap(Player.Button(ButtonType.Scores));
		Assert.True(Player.WaitFor(() => tiles[0].score.renderer.enabled && !tiles[0].stars[0].gameObject.activeSelf), "the Scores button did not flip the tiles");
		Fresh.NoExceptions();
	}

	[Fact]
	public void OptionsJob()
	{
		Fresh.Boot();
		Win(0, 1000, 3);
		GameSettings.instance.cansTotal = 200;
		Player.Tap(Player.Button(ButtonType.Options));
		Fresh.Wait(MenuType.Options);
		MenuOption[] options = Menu.currentMenu.GetComponentsInChildren<MenuOption>();
		Assert.Equal(new[] { OptionType.Sound, OptionType.Music, OptionType.iCloud }, options.Select(o => o.type));
		// Each option is tapped once. This turns sound and music off and iCloud on.
		foreach (MenuOption option in options)
			Player.Tap(option.GetComponent<MenuButton>());
		// A default of -1 makes a missing key fail rather than read as 0.
		Assert.Equal(new[] { 0, 0, 1 }, new[] { "EnableSound", "EnableMusic", "EnableiCloud" }.Select(k => PlayerPrefs.GetInt(k, -1)));
		Assert.True(AudioListener.volume == 0 && !Menu.audio.isPlaying && GameSettings.useICloud, "the options were not applied");
		Assert.True(options[0].iconOff.activeSelf && !options[0].iconOn.activeSelf);

		TextMesh language = Player.Button(ButtonType.SwitchLanguage).GetComponentInChildren<TextMesh>();
		Assert.Equal("English", language.text);
		Player.Tap(Player.Button(ButtonType.SwitchLanguage));
		Assert.Equal("Polski", language.text);

		Player.Tap(Player.Button(ButtonType.Restart));
		Assert.Equal(LocalizationManager.singleton.GetText("ID_SYS_019"), EtceteraBinding.lastAlert.message);
		// The first alert button confirms the reset.
		EtceteraManager.ClickAlertButton(EtceteraBinding.lastAlert.buttons[0]);
		Assert.True(GameSettings.instance.GetLevelStars(0) == 0 && GameSettings.instance.cansTotal == 0, "the progress was not reset");
		// After the reset, sound and music stay off, iCloud is set off, and the language index
		// stays at 1 (Polski).
		Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { "EnableSound", "EnableMusic", "EnableiCloud" }.Select(k => PlayerPrefs.GetInt(k, -1))
			.Append(PlayerPrefsWrapper.GetIntSecure("SelectedLanguage", 0)));
		Assert.False(GameSettings.useICloud);

		// Host.log records each Application.OpenURL call, so the gift tap is checked through the
		// log.
		Player.Tap(Player.Button(ButtonType.Gift));
		Assert.Contains("Application.OpenURL: https://example.com/gift", Host.log);
		Fresh.NoExceptions();
	}

	[Fact]
	public void InfoScreenJob()
	{
		GameCenterBinding.friends.Add(new GameCenterPlayer { playerId = "G:2", alias = "Rival" });
		GameCenterBinding.scores.Add(new GameCenterScore { category = "CK3_ScoreGlobal", playerId = "G:2", alias = "Rival", value = 50000 });
		Fresh.Boot();
		Player.Tap(Player.Button(ButtonType.News));
		Fresh.Wait(MenuType.Info);
		MenuInfo info = Menu.currentMenu.GetComponent<MenuInfo>();
		// Before any win the info screen shows no stars and no challenge button.
		Assert.True(info.collectedStars.text == "0/240" && !info.challengeButton.gameObject.activeSelf, "a challenge button with no score");
		Player.Tap(Player.Button(ButtonType.Back));
		Fresh.Wait(MenuType.Main);
		Win(0, 1000, 3, 2);
		GameSettings.instance.selectedLevel = 0;
		// This marks level 0 speedy, which gives the "1/80" below.
		GameSettings.instance.SetLevelSpeedy();
		Player.Tap(Player.Button(ButtonType.News));
		Fresh.Wait(MenuType.Info);
		Assert.Equal(new[] { "5/240", "2000", "1/80" }, new[] { info.collectedStars.text, info.totalScore.text, info.speedyValue.text });
		Assert.True(info.challengeButton.gameObject.activeSelf, "no challenge button with a score to send");
		Assert.Equal(new[] { "Rival", "50000" }, new[] { info.scoreToBeatNick.text, info.scoreToBeatValue.text });
		// A second News tap on the info screen opens the news page. It also stores the page's
		// version.
		Player.Tap(Player.Button(ButtonType.News));
		Assert.Equal(new[] { info.iDNews.newsUrl }, EtceteraBinding.webPages);
		Assert.Equal(info.iDNews.newsVersion, PlayerPrefs.GetInt("NewsVersion"));
		Fresh.NoExceptions();
	}

	[Fact]
	public void WorldUnlockJob()
	{
		Fresh.Boot();
		// 30 stars: the level's success stores the world it unlocks (GameStatusSingleplayer.CheckUnlocked); the app is launched again.
		Win(0, 1000, Enumerable.Repeat(3, 10).ToArray());
		// The value saved here is what the next boot reads to play the unlock.
		PlayerPrefs.SetInt("UnlockWorld", GameSettings.instance.CheckWorldUnlocked());
		Fresh.Restart();
		Fresh.Boot();
		Player.Tap(Player.Button(ButtonType.Play));
		MenuWorld world = Menu.worldSelector.GetComponentsInChildren<MenuWorld>()[1];
		PadlockExplosion padlock = world.padlockDest;
		Rigidbody shackle = padlock.GetComponentInChildren<Rigidbody>();
		Material background = MenuLight.instance.backgroundPlane.material;
		// The background's red channel drops to about half while the unlock plays.
		Assert.True(Player.WaitFor(() => background.color.r < 0.51f), "the screen did not darken");
		Assert.True(Player.WaitFor(() => !shackle.isKinematic && shackle.velocity != Vector3.zero), "the padlock did not explode");
		// Input stays off while the padlock explodes.
		Assert.False(Menu.IsInputEnabled());
		// Unity's bool operator makes !padlock true once the padlock object is destroyed. The
		// background's red channel returns to full.
		Assert.True(Player.WaitFor(() => AtWorld(1) && Menu.IsInputEnabled() && background.color.r > 0.99f && !padlock), "world 2 not selected, or input not back");
		Assert.True(!world.buttons[0].locked && !world.padlock.activeSelf);
		// UnlockWorld is cleared, so the unlock plays only once.
		Assert.Equal(0, PlayerPrefs.GetInt("UnlockWorld"));
		Fresh.NoExceptions();
	}
}
