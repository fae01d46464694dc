/*
 * Plays each job of a level session end to end through Fresh's boot and menu helpers and Player's
 * taps, swipes, contacts and falls, then checks the game's state, menus, saved settings and the
 * host's log. The constructor gives each test a fresh device already booted to the main menu, so
 * most tests start by entering world 1's first level. Small helpers find live objects with
 * FindObjectsOfType, pick the next unthrown ball, open the ball shop and wait for the game to
 * resume after an overlay menu. Most tests end with Fresh.NoExceptions, which fails on any script
 * exception the host logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of a level session: loading it, throwing, knocking cans, the result screens, pause, the ball shop and the
// tutorial, played as the player and the host do.
public class LevelJobTests
{
	public LevelJobTests()
	{
		Fresh.Start();
		Fresh.Boot();
	}

	static GameSettings Settings { get { return GameSettings.instance; } }

	static MenuObject Current { get { return MenuManager.instance.currentMenu; } }

	/// <summary>
	/// Every live object of type T, in FindObjectsOfType's order. Callers that take [0] need at
	/// least one such object to exist, or the indexing throws.
	/// </summary>
	static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

	/// <summary>
	/// First throws when every ball found is already thrown.
	/// </summary>
	static Ball NextBall() { return All<Ball>().First(b => !b.IsThrown()); }

	// A long swipe up (a powershot), dx pixels sideways, with a ball that then leaves the shoot area.
	static Ball Powershot(float dx = 0)
	{
		Ball ball = NextBall();
		// This is a 300-pixel rise over 3 steps. ThrowJob checks that this swipe counts as a
		// powershot, while Fresh.Throw's 120-pixel swipe does not.
		Player.Swipe(ball.gameObject, Camera.main, new Vector2(dx, 300), 3);
		// As in Fresh.Throw, the ball is then taken out of the level's first ShootArea. After this
		// step ThrowJob finds the ball thrown and the ball count down by one.
		Player.Leave(All<ShootArea>()[0], ball.gameObject);
		return ball;
	}

	// A HUD button by the menu it opens (pause and shop buttons share a type).
	static MenuButton Opening(MenuType menu)
	{
		// activateMenu is tested before its menuType is read, since other buttons may have none.
		// First throws if no button opens that menu.
		return All<MenuButton>().First(b => b.activateMenu && b.activateMenu.menuType == menu);
	}

	// Plays until the game runs again and takes input (after a menu over the HUD closed).
	static void BackInGame(GameStatusSingleplayer game)
	{
		// After the wait, one more frame is played so the resumed game has run once before the
		// caller checks anything.
		Assert.True(Player.WaitFor(() => !game.IsPaused() && MenuManager.instance.IsInputEnabled()), "the game stayed paused");
		Host.Step();
	}

	static void OpenShop()
	{
		Player.Tap(Opening(MenuType.GUIBalls));
		// Waiting until the shop is shown and takes input lets the caller's next tap land on it.
		Fresh.Wait(MenuType.GUIBalls);
	}

	static bool Sounded(string clip)
	{
		// Only a clip still playing at the moment of the check counts; a sound that already ended
		// reads false.
		return All<AudioSource>().Any(a => a.clip && a.clip.name == clip && a.isPlaying);
	}

	[Fact]
	public void LevelLoadJob()
	{
		Fresh.LevelSelect();
		// The menu's fade overlay is taken before the tap. The check on menuFade below allows for
		// it being gone once the level loads.
		Renderer menuFade = All<CameraFX>()[0].GetComponentInChildren<MeshRenderer>();
		float menuAlpha = 0;
		Player.Tap(Player.Button(ButtonType.Level, 1));
		// The alpha is recorded each frame until the loading screen exists. menuAlpha therefore
		// holds the overlay's alpha on the frame Loading appears, which must be fully opaque.
		Assert.True(Player.WaitFor(() => { if (menuFade) menuAlpha = menuFade.material.color.a; return Loading.instance; }), "no loading screen");
		Assert.Equal(1, menuAlpha);
		Assert.Equal("Loading...", Loading.instance.guiText.text);

		// The wait lasts up to 30 s. All five conditions must hold on the same frame: game
		// present, loading screen gone, menu manager present, input on, balls on the platform.
		Assert.True(Player.WaitFor(() => GameStatusSingleplayer.instance && !Loading.instance && MenuManager.instance
			&& MenuManager.instance.IsInputEnabled() && GameStatusSingleplayer.instance.GetBallsOnPlatform() > 0, 30), "the level did not start");
		GameStatusSingleplayer game = GameStatusSingleplayer.instance;
		Assert.Equal(Settings.worlds[0].sceneName, Application.loadedLevelName);
		Assert.True(MenuManager.isGame);
		Assert.Equal(MenuType.GUIMain, Current.menuType);
		Assert.Equal(GameObject.Find("Level").GetComponent<LevelConfig>(), game.levelConfig);
		// World 1's level 1 has 6 required cans and 3 waiting balls. At ballsLevel 0 every ball is
		// a Ball1 clone, unlike BallShopJob's Ball2 after one upgrade.
		Assert.Equal(6, Fresh.RequiredCans().Length);
		Assert.Equal(3, game.GetBallsOnPlatform());
		Assert.All(All<Ball>(), b => Assert.Equal("Ball1(Clone)", b.name));
		// This is the level's own CameraFX, and its overlay is off once the level has faded in.
		Assert.False(All<CameraFX>()[0].GetComponentInChildren<MeshRenderer>().enabled);
		ShootArea area = All<ShootArea>()[0];
		// The spawn point sits midway between the barriers on x, to 3 decimals. For example,
		// barriers at -2 and 4 put it at 1.
		Assert.Equal((area.leftBarrier.transform.position.x + area.rightBarrier.transform.position.x) / 2, area.ballSpawnPoint.transform.position.x, 3);
		Fresh.NoExceptions();
	}

	[Fact]
	public void ThrowJob()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		Ball ball = Powershot(60);
		Assert.True(ball.IsThrown());
		// Only directions are compared, so speed doesn't matter. (60, 300, 300) normalizes to
		// about (0.140, 0.700, 0.700): the sideways 60 pixels give x, and the 300-pixel rise goes
		// equally into up and forward.
		Assert.Equal(0, Vector3.Distance(new Vector3(60, 300, 300).normalized, ball.rigidbody.velocity.normalized), 4);
		Assert.True(Sounded("BallThrow"));
		Assert.Equal(ball, game.selectedBall);
		Assert.True(ball.IsPowershot());
		Assert.Equal(1, game.powershots);
		Assert.Equal(1, Achievements.instance.PowershotsNo);
		Assert.NotNull(GameObject.Find("FxPowershotStart(Clone)"));
		// GetBalls drops by one per throw: 3, then 2 after the powershot, then 1 after
		// Fresh.Throw's shorter swipe, which is no powershot.
		Assert.Equal(2, game.GetBalls());
		Assert.False(Fresh.Throw().IsPowershot());
		Assert.Equal(1, game.GetBalls());
		Fresh.NoExceptions();
	}

	[Fact]
	public void KnockCansJob()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		Ball ball = Fresh.Throw();
		Puszka can = Fresh.RequiredCans()[0];
		// Contact alone plays the hit sound. The can leaves the register only after it falls and a
		// frame runs.
		Player.Contact(ball.gameObject, can.gameObject);
		Assert.True(Sounded("CanHit"));
		Player.Fall(can.gameObject);
		Host.Step();
		Assert.False(can.registered);
		// One can is worth 250 points, shown in a "+250" popup. cansTotal, the currency spent in
		// BallShopJob, rises by one from its fresh 0.
		Assert.Equal(250, game.GetScore());
		Assert.Equal("+250", GameObject.Find("ScorePopup(Clone)").GetComponent<TextMesh>().text);
		Assert.Equal(1, Achievements.instance.CansKnocked);
		Assert.Equal(1, Settings.cansTotal);
		Fresh.NoExceptions();
	}

	[Fact]
	public void LevelSuccessJob()
	{
		GameStatusSingleplayer game = Fresh.WinLevel();
		GuiSuccess screen = Current.GetComponent<GuiSuccess>();
		Assert.True(game.isFinished);
		// A "+1000" popup for each ball the balls bonus counts: the two left on the platform, not the thrown one.
		Assert.Equal(2, game.GetBalls());
		Assert.Equal(2, All<TextMesh>().Count(t => t.name == "ScorePopup(Clone)" && t.text == "+1000"));
		// Saved level data is indexed from 0, so index 0 is level 1. The saved stars must equal
		// what the level's config gives for the saved score.
		Assert.Equal(Settings.GetLevelScore(0).ToString(), screen.totalScoreText.text);
		Assert.Equal(game.levelConfig.CheckStars(Settings.GetLevelScore(0)), Settings.GetLevelStars(0));
		// The stars light one by one, and all of them must show within 3 s.
		Assert.True(Player.WaitFor(() => screen.stars.Count(s => s.on.gameObject.activeSelf) == Settings.GetLevelStars(0), 3), "stars not shown");
		// GetUnlockedLevel counts from 1, while selectedLevel counts from 0. So the unlocked level
		// 2 below is reached when selectedLevel reads 1.
		Assert.Equal(2, Settings.GetUnlockedLevel());

		Player.Tap(Player.Button(ButtonType.Next));
		Assert.True(Player.WaitFor(() => Settings.selectedLevel == 1 && MenuManager.instance && MenuManager.instance.IsInputEnabled()
			&& GameStatusSingleplayer.instance.GetBallsOnPlatform() == 3, 30), "level 2 did not start");
		Assert.Equal(MenuType.GUIMain, Current.menuType);
		// Level 2 has 3 required cans, and the score of the game held from level 1 reads 0 again.
		Assert.Equal(3, Fresh.RequiredCans().Length);
		Assert.Equal(0, game.GetScore());
		Fresh.NoExceptions();
	}

	[Fact]
	public void LevelFailedJob()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		// Each ball is thrown and dropped without hitting a can. The failed screen follows the
		// third, with all 6 required cans still standing.
		for (int i = 0; i < 3; i++)
			Player.Fall(Fresh.Throw().gameObject);
		Fresh.Wait(MenuType.GUIFailed);
		Assert.True(game.isFinished);
		Assert.Equal(6, Fresh.RequiredCans().Length);

		Player.Tap(Player.Button(ButtonType.Restart));
		// Restart reuses the same game, giving it 3 balls again, unfinished and unpaused.
		Assert.True(Player.WaitFor(() => MenuManager.instance && MenuManager.instance.IsInputEnabled() && game.GetBallsOnPlatform() == 3, 30),
			"the level did not restart");
		Assert.Equal(MenuType.GUIMain, Current.menuType);
		Assert.Equal(3, game.GetBalls());
		Assert.False(game.isFinished);
		Assert.False(game.IsPaused());
		Fresh.NoExceptions();
	}

	[Fact]
	public void PauseJob()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		Puszka can = Fresh.RequiredCans()[0];
		Player.Tap(Opening(MenuType.GUIPause));
		Fresh.Wait(MenuType.GUIPause);
		// One frame is played after the menu is shown, so the pause has frozen the cans
		// (kinematic) and turned the blur on before the checks.
		Host.Step();
		Assert.True(game.IsPaused());
		Assert.True(can.rigidbody.isKinematic);
		Assert.True(CameraControl.instance.blurShow);

		Player.Tap(Player.Button(ButtonType.Back));
		BackInGame(game);
		Assert.Equal(MenuType.GUIMain, Current.menuType);
		Assert.False(can.rigidbody.isKinematic);
		Assert.False(CameraControl.instance.blurShow);

		Player.Tap(Opening(MenuType.GUIPause));
		Fresh.Wait(MenuType.GUIPause);
		// Quit from pause leaves the game scene for the level select, so isGame reads false.
		Player.Tap(Player.Button(ButtonType.Quit));
		Fresh.Wait(MenuType.SelectLevel);
		Assert.False(MenuManager.isGame);
		Fresh.NoExceptions();
	}

	[Fact]
	public void BallShopJob()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		OpenShop();
		Assert.True(game.IsPaused());
		Player.Tap(Opening(MenuType.GUIShop));
		Fresh.Wait(MenuType.GUIShop);
		// BuyCans 1 adds 1000 cans to the fresh total of 0.
		Player.Tap(Player.Button(ButtonType.BuyCans, 1));
		Assert.Equal(1000, Settings.cansTotal);
		Player.Tap(Player.Button(ButtonType.Back));
		BackInGame(game);

		OpenShop();
		// The upgrade costs 500 (1000 down to 500). It raises ballsLevel to 1 and replaces the 3
		// waiting balls with level-1 Ball2 clones.
		Player.Tap(Player.Button(ButtonType.UpgradeBall));
		BackInGame(game);
		Assert.Equal(500, Settings.cansTotal);
		Assert.Equal(1, Settings.ballsLevel);
		Assert.Equal(3, game.GetBallsOnPlatform());
		Assert.All(All<Ball>(), b => { Assert.Equal("Ball2(Clone)", b.name); Assert.Equal(1, b.level); });

		Ball touched = NextBall();
		Vector3 place = touched.transform.position;
		// A zero-length swipe touches the next ball without throwing it. The powerup then replaces
		// that ball: it is destroyed, and HeavyBall takes its exact position.
		Player.Swipe(touched.gameObject, Camera.main, Vector2.zero, 0);
		OpenShop();
		// Powerup 2 costs 200 (500 down to 300) and gives a ball of level 4.
		Player.Tap(Player.Button(ButtonType.Powerup, 2));
		BackInGame(game);
		Assert.Equal(300, Settings.cansTotal);
		Assert.False(touched);
		Ball heavy = All<Ball>().Single(b => b.name == "HeavyBall(Clone)");
		Assert.Equal(place, heavy.transform.position);
		Assert.Equal(4, heavy.level);

		// A saved level at or past the number of upgrades gives the last ball, and the balls are replaced once.
		Settings.ballsLevel = game.ballUpgrades.Length;
		// last is taken after the first frame. If the second frame replaced the balls again, last
		// would be destroyed and would test false below.
		Host.Step();
		Ball last = NextBall();
		Host.Step();
		Assert.True(last && last.name == "Ball5(Clone)", "the balls were not replaced once by the last upgrade");
		Fresh.NoExceptions();
	}

	// The other things a ball knocks in a level, one rule each; the level holds them as the test adds them here.
	static GameObject LevelObject(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so the position given is the world one whatever
		// the Level object's transform is.
		go.transform.parent = GameObject.Find("Level").transform;
		go.transform.position = position;
		return go;
	}

	[Fact]
	public void TargetLoosensOnAFarHitAndShattersOnAPowershot()
	{
		Fresh.EnterLevel();
		GameObject prefab = Host.Prefab("Target");
		prefab.AddComponent<BoxCollider>();
		prefab.AddComponent<Rigidbody>().isKinematic = true;
		GameObject elements = new GameObject("Elements");
		elements.transform.parent = prefab.transform;
		GameObject piece = new GameObject("Piece");
		piece.transform.parent = elements.transform;
		piece.AddComponent<Rigidbody>();
		piece.AddComponent<MeshCollider>();
		piece.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		Target t = prefab.AddComponent<Target>();
		t.type = DynamicObjectType.Destructible;
		t.Elements = elements;
		// The target is spawned through LevelSpawner like a level's objects, and its pieces start
		// inactive in the copy.
		Target target = LevelSpawner.instance.SpawnObject(prefab, new Vector3(0, 1, 5), Quaternion.identity).GetComponent<Target>();
		// The piece is fetched again from the spawned copy, because the prefab's Piece is a
		// different object.
		piece = target.Elements.transform.Find("Piece").gameObject;
		Assert.False(piece.activeSelf);

		Ball ball = Fresh.Throw();
		// A plain ball hit with its contact point 2 units right of the target's centre. This hit
		// only frees the target's body and keeps its pieces hidden.
		target.SendMessage("OnCollisionEnter", new Collision { gameObject = ball.gameObject, collider = ball.collider, rigidbody = ball.rigidbody,
			contacts = new[] { new ContactPoint { point = target.transform.position + Vector3.right * 2 } } });
		Assert.False(target.rigidbody.isKinematic);
		Assert.False(piece.activeSelf);

		// A powershot's contact shatters the target. The pieces are shown, made physical and moved
		// under LevelSpawner.
		Player.Contact(Powershot().gameObject, target.gameObject);
		Assert.True(piece.activeSelf);
		Assert.False(piece.rigidbody.isKinematic);
		Assert.Equal(LevelSpawner.instance.transform, piece.transform.parent);
		Fresh.NoExceptions();
	}

	[Fact]
	public void ExtraBallBonusGivesTheBallBack()
	{
		GameStatusSingleplayer game = Fresh.EnterLevel();
		GameObject box = LevelObject("BonusBox", new Vector3(1, 1, 5));
		box.AddComponent<BoxCollider>();
		box.AddComponent<Bonus>().ExtraBall = true;
		Ball ball = Fresh.Throw();
		Assert.Equal(2, game.GetBalls());
		Player.Contact(ball.gameObject, box);
		// Touching the bonus gives the thrown ball back (2 back to 3). A new ball lies on the
		// platform within 2 s.
		Assert.Equal(3, game.GetBalls());
		Assert.Equal(1, Achievements.instance.ExtraBallsCollected);
		Assert.True(Player.WaitFor(() => game.GetBallsOnPlatform() == 3, 2), "no new ball on the platform");
		Fresh.NoExceptions();
	}

	[Fact]
	public void BulletTimeSlowsTimeForItsDuration()
	{
		Fresh.EnterLevel();
		GameObject zone = LevelObject("BulletTime", new Vector3(0, 1, 2));
		zone.AddComponent<BoxCollider>().isTrigger = true;
		BulletTime bullet = zone.AddComponent<BulletTime>();
		// The curve is flat at 0.25, so timeScale is 0.25 at any point of the 1-second duration.
		// After Host.Run(1.5f) it is back at 1.
		bullet.TheTime = AnimationCurve.Linear(0, 0.25f, 1, 0.25f);
		bullet.CzasTrwania = 1;
		Host.Step();
		Ball ball = Powershot();
		// The trigger is sent by hand with the powershot's ball, and the frame after it shows the
		// slowdown.
		zone.SendMessage("OnTriggerEnter", ball.collider);
		Host.Step();
		Assert.Equal(0.25f, Time.timeScale);
		Host.Run(1.5f);
		Assert.Equal(1, Time.timeScale);
		Fresh.NoExceptions();
	}

	[Fact]
	public void BeltCarriesTheBodiesOnIt()
	{
		Fresh.EnterLevel();
		GameObject belt = LevelObject("Belt", new Vector3(0, -0.3f, 5));
		belt.AddComponent<AudioSource>();
		GameObject top = new GameObject("Top");
		top.transform.parent = belt.transform;
		top.AddComponent<BoxCollider>().isTrigger = true;
		// The belt has no wheels to turn. A can put on its top trigger by hand is carried more
		// than 0.1 along +x within a second.
		top.AddComponent<Tasma2>().wheels = new Transform[0];
		Host.Step();
		Puszka can = Fresh.RequiredCans()[0];
		float x = can.transform.position.x;
		top.SendMessage("OnTriggerEnter", can.collider);
		Host.Run(1);
		Assert.True(can.transform.position.x > x + 0.1f);
		Fresh.NoExceptions();
	}

	static TutorialArrow[] Arrows() { return All<TutorialArrow>(); }

	[Fact]
	public void TutorialJob()
	{
		Fresh.EnterLevel();
		// No arrow shows in the first 3.5 s, and exactly one shows by 4.5 s.
		Host.Run(3.5f);
		Assert.Empty(Arrows());
		Host.Run(1);
		Assert.Single(Arrows());
		Arrows()[0].SendMessage("KillMe"); // the event at the end of its clip
		Host.Run(3);
		// Three seconds after the first arrow is killed, a single arrow stands again.
		Assert.Single(Arrows());
		Arrows()[0].SendMessage("KillMe");
		// Once a ball has hit a can, no arrow comes back within 4 s of the last one being killed.
		Player.Contact(Fresh.Throw().gameObject, Fresh.RequiredCans()[0].gameObject);
		Host.Run(4);
		Assert.Empty(Arrows());
		Fresh.NoExceptions();
	}

	[Fact]
	public void TutorialScreenShowsTheLevelsTextureBeforeTheBallsCome()
	{
		// This quits the app booted by the constructor without wiping the device's save file. The
		// unlock written next is then read by Boot: a value of 3 lets level 3 of world 1 be
		// tapped.
		Fresh.Restart();
		PlayerPrefsWrapper.SetIntSecure("unlockedLevel1", 3);
		Fresh.Boot();
		Fresh.LevelSelect();
		Player.Tap(Player.Button(ButtonType.Level, 3));
		Fresh.Wait(MenuType.GUITutorial);
		GameStatusSingleplayer game = GameStatusSingleplayer.instance;
		GuiTutorial screen = Current.GetComponent<GuiTutorial>();
		// Level 3 shows its tutorial plate first, and the game stays paused with no balls on the
		// platform for at least a second.
		Assert.Equal("TutorialPowershot", screen.plate.renderer.material.mainTexture.name);
		Host.Run(1);
		Assert.True(game.IsPaused());
		Assert.Equal(0, game.GetBallsOnPlatform());

		Player.Tap(Player.Button(ButtonType.Back));
		// Back starts the slide-out. The test waits for the animation to stop before the clip's
		// end event is sent below, and the balls come only after that.
		Player.WaitFor(() => !screen.pivot.animation.isPlaying);
		screen.pivot.SendMessage("Back"); // the event at the end of the plate's slide-out clip
		Assert.True(Player.WaitFor(() => game.GetBallsOnPlatform() == 3 && MenuManager.instance.IsInputEnabled()), "no balls after the tutorial");
		Assert.False(game.IsPaused());
		Assert.Equal(MenuType.GUIMain, Current.menuType);
		Fresh.NoExceptions();
	}
}
