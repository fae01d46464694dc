/*
 * Runs one scripted session from boot through level 1 and back to level select, printing values
 * read from live objects after each step. Play registers the scene builders and loads the boot
 * scene. It then alternates a simulated tap or swipe with a Wait that steps frames until the
 * expected menu accepts input. A wait that runs out throws TimeoutException, and Main reports that
 * with exit code 1.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

// Starts the game as the device would (boot scene first) and plays world 1, level 1 by touch, printing what the game
// computed at each step. Saves go to a fresh folder in the temp directory (first start on a new device).
static class Program
{
	static int Main()
	{
		// Deleting both save files gives every run an empty save. File.Delete does nothing when a
		// file is absent, and CreateDirectory does nothing when the folder exists.
		string dir = Path.Combine(Path.GetTempPath(), "cans-example");
		Directory.CreateDirectory(dir);
		PlayerPrefs.filePath = Path.Combine(dir, "prefs.json");
		P31Prefs.filePath = Path.Combine(dir, "icloud.json");
		File.Delete(PlayerPrefs.filePath);
		File.Delete(P31Prefs.filePath);
		// Only a timeout becomes exit code 1; any other exception, such as a missing button or an
		// off-screen target from Player, leaves Main uncaught.
		try
		{
			Play();
			return 0;
		}
		catch (TimeoutException e)
		{
			Console.WriteLine("Stopped: " + e.Message);
			return 1;
		}
	}

	/// <summary>
	/// Null until a MenuManager exists. Unity's bool test also treats a destroyed manager as
	/// absent, so this can be polled across scene loads.
	/// </summary>
	static MenuObject Current { get { return MenuManager.instance ? MenuManager.instance.currentMenu : null; } }

	static void Wait(string what, Func<bool> done, float seconds = 15)
	{
		if (!Player.WaitFor(done, seconds))
			throw new TimeoutException("waited " + seconds + " s for " + what);
	}

	static void WaitMenu(MenuType type)
	{
		// A menu counts as reached only once input is enabled, so the next tap is not sent while
		// the menu is still changing.
		Wait("the " + type + " menu", () => Current && Current.menuType == type && MenuManager.instance.IsInputEnabled());
	}

	static void Play()
	{
		// Register pairs each scene name with its builder, so it has to come before the first
		// LoadScene.
		Scenes.Register();
		Host.LoadScene("Boot");
		WaitMenu(MenuType.Main);
		Wait("the loader to finish", () => !Loader.instance);
		Console.WriteLine("Boot: review asked: {0}, resources preloaded: {1}, font characters: {2}, menu music playing: {3}",
			EtceteraBinding.reviewUrl != null, Preloader.isFinished, LocalizationManager.singleton.font.requestedCharacters.Length,
			MenuManager.instance.audio.isPlaying);
		Console.WriteLine("Menu reached: " + Current.menuType);
		Console.WriteLine("Game Center: signed in at launch: " + GameCenterWrapper.instance.isAvailableAndAuthenticated());

		Player.Tap(Player.Button(ButtonType.Play));
		WaitMenu(MenuType.SelectWorld);
		// The indexes follow hierarchy order, in which WorldPlate creates World1 to World5;
		// buttons[0] is each plate's Play button.
		MenuWorld[] worlds = Current.GetComponentsInChildren<MenuWorld>();
		Console.WriteLine("World select: world 1 {0} stars, score {1}, locked: {2}; world 2 locked: {3}, stars still needed: {4}",
			worlds[0].stars.text, worlds[0].score.text, worlds[0].buttons[0].locked, worlds[1].buttons[0].locked, worlds[1].required.text);

		Player.Tap(Player.Button(ButtonType.World, 1));
		WaitMenu(MenuType.SelectLevel);
		PrintLevels("Level select");

		Player.Tap(Player.Button(ButtonType.Level, 1));
		// The level has started once the game status exists, the loading overlay is gone, the
		// in-game main menu is current, a ball waits on the platform and input is on.
		Wait("level 1 to start", () => GameStatusSingleplayer.instance && !Loading.instance && Current == MenuManager.instance.mainMenu
			&& GameStatusSingleplayer.instance.GetBallsOnPlatform() > 0 && MenuManager.instance.IsInputEnabled());
		GameStatusSingleplayer game = GameStatusSingleplayer.instance;
		// Only required cans are knocked below, and the array is taken once, before any can is
		// moved.
		Puszka[] cans = UnityEngine.Object.FindObjectsOfType(typeof(Puszka)).Cast<Puszka>().Where(c => c.isRequired).ToArray();
		Console.WriteLine("Level {0}-{1} loaded (scene {2}): balls {3}, on the platform {4}, cans to knock {5}",
			GameSettings.instance.selectedWorld + 1, GameSettings.instance.selectedLevel + 1, Application.loadedLevelName,
			game.GetBalls(), game.GetBallsOnPlatform(), cans.Length);

		Ball ball = UnityEngine.Object.FindObjectsOfType(typeof(Ball)).Cast<Ball>().First(b => !b.IsThrown());
		// A 120-pixel upward swipe over 3 frames moves the finger 40 pixels per frame.
		Player.Swipe(ball.gameObject, Camera.main, new Vector2(0, 120), 3);
		Console.WriteLine("Swipe: ball thrown: {0}, velocity {1}, powershot: {2}", ball.IsThrown(), ball.rigidbody.velocity, ball.IsPowershot());
		Player.Leave((ShootArea)UnityEngine.Object.FindObjectOfType(typeof(ShootArea)), ball.gameObject);
		// For each can, report the ball's contact and drop the can below the floor. Then step one
		// frame so the game sees the fall before the score is printed.
		foreach (Puszka can in cans)
		{
			Player.Contact(ball.gameObject, can.gameObject);
			Player.Fall(can.gameObject);
			Host.Step();
			Console.WriteLine("Can knocked: score {0}, cans knocked (achievement counter) {1}, cans total {2}",
				game.GetScore(), Achievements.instance.CansKnocked, GameSettings.instance.cansTotal);
		}
		Player.Fall(ball.gameObject);
		Console.WriteLine("Balls left: " + game.GetBalls());

		WaitMenu(MenuType.GUISuccess);
		// Plays two seconds of frames; the condition never holds, so the false result is ignored.
		Player.WaitFor(() => false, 2);
		GuiSuccess success = Current.GetComponentInChildren<GuiSuccess>();
		Console.WriteLine("Success screen: level score {0}, balls bonus {1}, time bonus {2}, total {3}, best {4}, stars {5}",
			success.levelScoreText.text, success.ballsBonusText.text, success.timeBonusText.text, success.totalScoreText.text,
			success.hiscoreText.text, success.stars.Count(s => s.on.gameObject.activeSelf));
		Console.WriteLine("Saved: level 1 score {0}, stars {1}, speedy: {2}; unlocked level {3}; world 1 stars {4}",
			GameSettings.instance.GetLevelScore(0), GameSettings.instance.GetLevelStars(0), GameSettings.instance.GetLevelSpeedy(0),
			GameSettings.instance.GetUnlockedLevel(), GameSettings.instance.GetWorldStars(0));

		Player.Tap(Player.Button(ButtonType.Quit));
		WaitMenu(MenuType.SelectLevel);
		Wait("the loading screen to go", () => !Loading.instance);
		Player.WaitFor(() => false, 1);
		PrintLevels("Back in the menu (" + Application.loadedLevelName + "), level select");
		Console.WriteLine("Achievements: balls thrown {0}, cans knocked {1}, powershots {2}; progress reported: {3}",
			Achievements.instance.ThrownBall, Achievements.instance.CansKnocked, Achievements.instance.PowershotsNo,
			string.Join(", ", GameCenterBinding.achievements.Select(a => a.Key + " " + a.Value + "%")));
		Console.WriteLine("Scores reported: " + string.Join(", ", GameCenterBinding.scores.Select(sc => sc.category + " " + sc.value)));
	}

	static void PrintLevels(string title)
	{
		// Only the first three tiles are printed. A locked tile shows neither stars nor score; an
		// open tile counts the stars whose on child is active.
		MenuLevel[] tiles = Current.GetComponentsInChildren<MenuLevel>();
		Console.WriteLine("{0}: " + string.Join("; ", tiles.Take(3).Select(t => "level " + t.levelNum + (t.GetComponent<MenuButton>().locked
			? " locked" : " open, stars " + t.stars.Count(s => s.on.gameObject.activeSelf) + ", score " + t.score.text))), title);
	}
}
