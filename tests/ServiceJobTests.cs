using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs around the levels: the endless game, saves, iCloud, Game Center, sharing,
// notifications, screen effects and sound, each played from its start as the player or the host does.
public class ServiceJobTests
{
	public ServiceJobTests() { Fresh.Start(); }

	static GameSettings Settings { get { return GameSettings.instance; } }

	static MenuObject Current { get { return MenuManager.instance.currentMenu; } }

	static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

	// Plays until a level with this many cans has its balls on the platform and takes input.
	static void LevelStarts(int cans)
	{
		Assert.True(Player.WaitFor(() => MenuManager.instance && MenuManager.instance.IsInputEnabled() && Fresh.RequiredCans().Length == cans
			&& GameStatusSingleplayer.instance.GetBallsOnPlatform() == 3, 30), "no level with " + cans + " cans started");
	}

	[Fact]
	public void ClassicModeJob()
	{
		PlayerPrefsWrapper.SetIntSecure("unlockedEndless1", 1); // world 1's endless game, opened in an earlier run
		Fresh.Boot();
		GameStatusSingleplayer game = Fresh.EnterLevel(ButtonType.Classic);
		Assert.Equal(GameMode.Classic, GameStatusSingleplayer.gameMode);
		Assert.Equal(5, game.GetBalls());
		Assert.Equal(6, Fresh.RequiredCans().Length);

		// Strikes: W1_01 (6 cans) and W1_02 (3) in the list's order, each cleared with one ball and raising the multiplier.
		// Each pass through the list is a loop: its timer starts again, and the second one is an achievement.
		int score = 0;
		for (int level = 1; level <= 4; level++)
		{
			float timer = game.endlessLoopTimer;
			score += Fresh.Knock(Fresh.Throw(), Fresh.RequiredCans()) * game.scoreMultiplier;
			Assert.True(MenuManager.instance.newRecord.activeSelf, "no new-record banner");
			LevelStarts(level % 2 == 1 ? 3 : 6);
			Assert.Equal((score, level + 1, 5, level / 2), (game.cansClassic, game.scoreMultiplier, game.GetBalls(), game.endlessLoop));
			Assert.Equal(level % 2 == 0, game.endlessLoopTimer > timer);
			Assert.Equal(level == 4, GameCenterBinding.achievements.ContainsKey("CK3_EL1"));
		}

		while (game.GetBalls() > 0)
			Fresh.Throw();
		Fresh.Wait(MenuType.GUISuccess);
		GuiClassicFinished screen = Current.GetComponent<GuiClassicFinished>();
		Assert.NotNull(screen);
		Assert.True(Player.WaitFor(() => screen.hiscoreIcon.activeSelf && screen.bestScoreText.text == "42", 5), "no new record shown");
		Assert.Equal("42", screen.totalScoreText.text);
		Assert.Equal(42, Settings.GetScoreClassic());
		Assert.Contains(GameCenterBinding.scores, s => s.category == "CK3_ScoreClassic1" && s.value == 42);

		// Restart: a new run with 5 balls at the list's first level; Quit from its end screen goes back to the menu.
		Player.Tap(Player.Button(ButtonType.Restart));
		LevelStarts(6);
		game = GameStatusSingleplayer.instance;
		Assert.Equal((0, 1, 5), (game.cansClassic, game.scoreMultiplier, game.GetBalls()));
		while (game.GetBalls() > 0)
			Fresh.Throw();
		Fresh.Wait(MenuType.GUISuccess);
		Player.Tap(Player.Button(ButtonType.Quit));
		Fresh.Wait(MenuType.SelectWorld);
		Fresh.NoExceptions();
	}

	[Fact]
	public void ProgressKeptJob()
	{
		Fresh.Boot();
		Fresh.WinLevel();
		int score = Settings.GetLevelScore(0), stars = Settings.GetLevelStars(0);
		Assert.True(score > 0 && stars > 0 && Settings.GetLevelSpeedy(0));

		Fresh.Restart();
		Fresh.Boot();
		Assert.Equal((score, stars, true), (Settings.GetLevelScore(0), Settings.GetLevelStars(0), Settings.GetLevelSpeedy(0)));
		Assert.Equal((score, stars), (Settings.totalScore, Settings.totalStars));
		Assert.Equal(2, Settings.GetUnlockedLevel());
		Assert.Equal((6, 6), (Settings.cansTotal, Settings.statsCansKnocked));
		Fresh.NoExceptions();
	}

	[Fact]
	public void ICloudSyncJob()
	{
		// Device B, iCloud on: level 1 won with 5000 and the unlock-all bought; its store is kept aside to arrive later.
		Fresh.Restart("B");
		Fresh.Boot();
		Fresh.Option(OptionType.iCloud, true);
		Settings.SetLevelScore(0, 5000);
		Settings.iapUnlockAll = true;
		string fromB = File.ReadAllText(P31Prefs.filePath);
		File.Delete(P31Prefs.filePath);

		Fresh.Restart("A");
		Fresh.Boot();
		Fresh.Option(OptionType.iCloud, true);
		Fresh.EnterLevel();
		File.WriteAllText(P31Prefs.filePath, fromB);
		P31Prefs.synchronize();
		Assert.Equal(0, Settings.GetLevelScore(0));
		Assert.False(Settings.iapUnlockAll);

		// Restarting the level loads the game's GUI again, which merges the deferred keys.
		Player.Tap(All<MenuButton>().First(b => b.activateMenu && b.activateMenu.menuType == MenuType.GUIPause));
		Fresh.Wait(MenuType.GUIPause);
		Player.Tap(Player.Button(ButtonType.Restart));
		Assert.True(Player.WaitFor(() => Settings.GetLevelScore(0) == 5000, 30), "B's score did not arrive");
		Assert.Equal(5000, PlayerPrefsWrapper.GetIntSecure("lvlSc0101", 0));
		Assert.True(Settings.iapUnlockAll);
		Assert.False(Settings.iCloudKeysChanged);
		Fresh.NoExceptions();
	}

	[Fact]
	public void AchievementsJob()
	{
		Fresh.Boot();
		Fresh.EnterLevel();
		// A long swipe (a powershot) whose ball stays on the table: all three balls are kept.
		Ball ball = All<Ball>().First(b => !b.IsThrown());
		Player.Swipe(ball.gameObject, Camera.main, new Vector2(0, 300), 3);
		Fresh.Knock(ball, Fresh.RequiredCans());
		Fresh.Wait(MenuType.GUISuccess);
		Assert.Equal(100f, GameCenterBinding.achievements["CK3_TB1"]);
		Assert.False(GameCenterBinding.achievements.ContainsKey("CK3_S1"));
		Player.Tap(Player.Button(ButtonType.Quit));
		Fresh.Wait(MenuType.SelectLevel);
		Assert.Equal(6f, GameCenterBinding.achievements["CK3_S1"]);
		Assert.Equal(2f, GameCenterBinding.achievements["CK3_PS1"]);
		Assert.Contains("CK3_TB1", (List<string>)GameCenterWrapper.GetObject("AchievementsCompleted", typeof(List<string>)));

		Fresh.Restart();
		Fresh.Boot();
		Assert.Equal((6, 1), (Achievements.instance.CansKnocked, Achievements.instance.PowershotsNo));
		Fresh.NoExceptions();
	}

	[Fact]
	public void GameCenterJob()
	{
		GameCenterBinding.friends.Add(new GameCenterPlayer { playerId = "G:2", alias = "Rival" });
		GameCenterBinding.friends.Add(new GameCenterPlayer { playerId = "G:3", alias = "Zoë" });
		GameCenterBinding.scores.Add(new GameCenterScore { category = "CK3_ScoreGlobal", playerId = "G:2", alias = "Rival", value = 9000 });
		PlayerPrefsWrapper.SetIntSecure("lvlSc0101", 5000);
		PlayerPrefs.SetString("SelectedBoard", "CK3_ScoreGlobal"); // the board picked in an earlier run
		Fresh.Boot();
		Assert.True(GameCenterBinding.signedIn);
		// The friends and the selected board's scores are cached as they came.
		Assert.Contains(((List<GCFriend>)GameCenterWrapper.GetObject("GC_Friends", typeof(List<GCFriend>))), f => f.alias == "Zoë");
		Assert.Equal("Rival", ((HighScore[])GameCenterWrapper.GetObject("HScores_CK3_ScoreGlobal", typeof(HighScore[])))[0].alias);
		Player.Tap(Player.Button(ButtonType.Achievements));
		Player.Tap(Player.Button(ButtonType.Leaderboards));
		Assert.Equal(new[] { "achievements", "leaderboard CK3_ScoreGlobal" }, GameCenterBinding.shown);

		Player.Tap(Player.Button(ButtonType.News));
		Fresh.Wait(MenuType.Info);
		MenuInfo info = Current.GetComponent<MenuInfo>();
		Assert.Equal(("Rival", "9000"), (info.scoreToBeatNick.text, info.scoreToBeatValue.text));
		Player.Tap(info.challengeButton);
		Assert.Equal(LocalizationManager.singleton.GetText("ID_SYS_022"), EtceteraBinding.lastAlert.message);
		EtceteraManager.ClickAlertButton(LocalizationManager.singleton.GetText("ID_SYS_004"));
		var challenge = Assert.Single(GameCenterBinding.challenges);
		Assert.Equal((5000L, "CK3_ScoreGlobal"), (challenge.score, challenge.leaderboardId));
		Assert.Equal(new[] { "G:3" }, challenge.playerIds);
		Assert.True(GameCenterWrapper.instance.isChallengeSent(5000, "CK3_ScoreGlobal"));
		Assert.True(info.challengeButton.locked);
		Fresh.NoExceptions();

		// Launched again, the same player signs in over the cached board.
		Fresh.Restart();
		Fresh.Boot();
		Assert.Equal("Rival", GameCenterWrapper.instance.GetHiscoreToBeat("CK3_ScoreGlobal", 5000).alias);
		Fresh.NoExceptions();
	}

	[Fact]
	public void SocialShareJob()
	{
		Fresh.Boot();
		Fresh.WinLevel();
		string text = string.Format(LocalizationManager.singleton.GetText("ID_SYS_009"), Settings.GetWorldScore(0));
		Player.Tap(Player.Button(ButtonType.Facebook));
		Assert.Equal(text, FacebookBinding.lastText);
		Assert.Contains(Settings.GetWorldScore(0).ToString(), text);
		FacebookManager.CompleteComposer(true);
		Assert.Equal(6 + Settings.twitterCans, Settings.cansTotal);
		Player.Tap(Player.Button(ButtonType.Twitter));
		Assert.Equal(text, TwitterBinding.lastText);
		TwitterManager.CompleteTweetSheet(true);
		Assert.Equal(6 + Settings.twitterCans, Settings.cansTotal);

		Application.internetReachability = NetworkReachability.NotReachable;
		TwitterBinding.lastText = null;
		Player.Tap(Player.Button(ButtonType.Twitter));
		Assert.Null(TwitterBinding.lastText);
		Assert.Equal(LocalizationManager.singleton.GetText("ID_SYS_001"), EtceteraBinding.lastAlert.title);
		Fresh.NoExceptions();
	}

	[Fact]
	public void NotificationsJob()
	{
		Fresh.Boot();
		Fresh.LevelSelect();
		GameObject news = Player.Button(ButtonType.News).gameObject;
		Player.Tap(news.GetComponent<MenuButton>()); // the news button under the level tiles
		Assert.Equal(P31RemoteNotificationType.Alert | P31RemoteNotificationType.Sound | P31RemoteNotificationType.Badge,
			EtceteraBinding.getEnabledRemoteNotificationTypes());
		Assert.False(news.activeSelf);
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("NotificationsEnabled", 0));
		Assert.Equal(EtceteraBinding.deviceToken, PlayerPrefsWrapper.GetStringSecure("UA_TOK", ""));

		Fresh.Restart();
		Fresh.Boot();
		Assert.False(MenuManager.instance.notificationsButtons[0].activeSelf);
		Fresh.NoExceptions();
	}

	[Fact]
	public void ScreenEffectsAndQualityJob()
	{
		iPhoneSettings.generation = iPhoneGeneration.iPhone4; // a device the game lists as low-end
		Fresh.Boot();
		// The menu's camera follows the device's tilt, within its limits.
		Transform cam = Camera.main.transform;
		Input.SetAcceleration(new Vector3(0.5f, 0.2f, -0.8f));
		Host.Run(2);
		Assert.True(cam.rotation == Quaternion.Euler(0.5f * 13, 0.2f * 20, 0), "tilt " + cam.rotation.eulerAngles);
		Input.SetAcceleration(new Vector3(-3, -1, 0)); // shaken hard: clamped to 1 and 0.4
		Host.Run(2);
		Assert.True(cam.rotation == Quaternion.Euler(-13, -8, 0), "tilt " + cam.rotation.eulerAngles);

		Assert.False(GameSettings.hiendDevice);
		Assert.False(QualityManager.selected.backgroundParticles || QualityManager.selected.renderShadows || QualityManager.selected.animateSceneLights);
		Fresh.EnterLevel();
		Assert.Equal(RenderingPath.VertexLit, Camera.main.renderingPath);
		Assert.Equal(QualityManager.shaderMaximumLOD, Shader.globalMaximumLOD);
		Assert.Equal(QualityManager.selected.fixedDeltaTime, Time.fixedDeltaTime);
		Assert.Null(GameObject.Find("/BKG")); // the world's background particles are off
		Fresh.NoExceptions();
	}

	[Fact]
	public void AudioJob()
	{
		Fresh.Boot();
		Fresh.Option(OptionType.Music, false);
		Assert.False(MenuManager.instance.audio.isPlaying);
		GameStatusSingleplayer game = Fresh.EnterLevel();
		Assert.False(game.audio.isPlaying);

		Puszka[] cans = Fresh.RequiredCans();
		Player.Contact(cans[0].gameObject, cans[1].gameObject);
		AudioSource knock = cans[1].audio;
		Assert.Contains(knock.clip.name, new[] { "CanCollision", "CanCollision2" });
		Assert.InRange(knock.volume, 0.6f, 1f);
		Assert.InRange(knock.pitch, 0.9f, 1.1f);
		Assert.False(knock.isPlaying);
		Assert.True(Player.WaitFor(() => knock.isPlaying, 1), "the delayed knock did not sound");
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>(),
			s => s.name == "One shot audio" && s.clip == knock.clip); // played once, by the can's own source

		AudioSource audience = game.transform.Find("audience_addon").audio;
		Assert.Equal("AudienceClap", audience.clip.name); // the new game's welcome
		for (int i = 0; i < 3; i++)
			Fresh.Throw();
		Assert.True(Player.WaitFor(() => audience.isPlaying && audience.clip.name == "AudienceBoo", 10), "the audience did not boo");
		Fresh.NoExceptions();
	}
}
