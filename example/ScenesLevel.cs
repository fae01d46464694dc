using UnityEngine;

// The level side of the scenes: the world scene (cameras, level controller with the prefabs it spawns, spawner, lights,
// shoot area), the in-game "GUI" scene (HUD, pause, ball shop, success, failed, classic end, unlock announcement and
// tutorial screens) and levels W1_01 to W1_03.
public static partial class Scenes
{
	// The world scene stays while its levels are loaded into it and cleared again.
	static void BuildWorld()
	{
		GameObject cam = Go("Main Camera", null, 0, 1, -8);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Add<CameraControl>(cam).blurAnim = Curve();
		Add<CameraLOD>(cam);
		Add<RenderLayers>(cam);
		FadeCamera(null);
		// Shadows: a projector camera (its texture blurred for the background) and the camera merging them into the
		// lightmap; the bloom camera only applies the preset's shader LOD and goes.
		GameObject shadows = Go("ShadowProjector", null, 0, 8, 5);
		shadows.AddComponent<Camera>().depth = -2;
		ShadowProjector projector = Add<ShadowProjector>(shadows);
		projector.mainShadowProjector = true;
		projector.blurMaterial = new Material(Shader.Find("Blur"));
		GameObject merge = Go("MergeLightmap", null, 0, 8, 5);
		merge.AddComponent<Camera>().depth = -1;
		projector.mergeLightmap = Add<MergeLightmap>(merge);
		Add<BloomRenderer>(Go("BloomCamera", cam.transform));
		Go("Light", Add<LightManager>(Go("LightManager")).transform, 0, 5, -2).AddComponent<Light>();
		Add<LevelSpawner>(Go("LevelSpawner"));
		Go("BKG").AddComponent<ParticleSystem>();

		GameObject gs = Go("GameStatus");
		AudioSource music = gs.AddComponent<AudioSource>();
		music.clip = new AudioClip { name = "GameMusic", length = 120 };
		music.loop = true;
		GameStatusSingleplayer g = Add<GameStatusSingleplayer>(gs);
		g.floorHeight = -2;
		g.startBallPositions = new[] { new Vector3(-0.6f, 0, -5), new Vector3(0, 0, -5), new Vector3(0.6f, 0, -5) };
		g.ballSpawnForceDir = new Vector3(-1, 0, 0);
		g.ballSpawnForce = 1;
		g.throwForceMult = AnimationCurve.Linear(0, 2, 100, 2);
		string[] sfx = { "CanCollision", "CanHit", "BallHit", "BallThrow" };
		CustomAudioSourceData[] sounds = { g.canCollisionAudio, g.canHitAudio, g.ballHitAudio, g.ballThrowAudio };
		for (int i = 0; i < sounds.Length; i++)
			sounds[i].audioClips = new[] { new AudioClip { name = sfx[i], length = 0.3f } };
		// Cans knocking together: one of two clips at a random volume and pitch, a moment after the contact.
		g.canCollisionAudio.audioClips = new[] { g.canCollisionAudio.audioClips[0], new AudioClip { name = "CanCollision2", length = 0.3f } };
		g.canCollisionAudio.volumeMin = 0.6f;
		g.canCollisionAudio.pitchMin = 0.9f;
		g.canCollisionAudio.pitchMax = 1.1f;
		g.canCollisionAudio.startDelayMin = 0.1f;
		g.canCollisionAudio.startDelayMax = 0.2f;
		// The audience by outcome: it claps at a new game, cheers a success, oohs at a lost level with one can left, sighs at
		// another lost level and boos one lost without a can down.
		string[] audience = { "AudienceClap", "AudienceCheer", "AudienceCheerLastCan", "AudienceOhh", "AudienceSigh", "AudienceBoo" };
		CustomAudioSourceData[] reactions = { g.audienceStartGameAudio, g.audienceSuccessAudio, g.audienceSuccessLastCanAudio,
			g.audienceThrowFailedAudio, g.audienceFailedAudio, g.audienceFailedMissedAudio };
		for (int i = 0; i < reactions.Length; i++)
			reactions[i].audioClips = new[] { new AudioClip { name = audience[i], length = 3 } };

		g.ballUpgrades = new ShopItem[5];
		for (int i = 0; i < g.ballUpgrades.Length; i++)
			g.ballUpgrades[i] = new ShopItem { prefab = BallPrefab("Ball" + (i + 1)), cost = 500 };
		g.ballPowerups = new[] { new ShopItem { prefab = BallPrefab("FireBall"), cost = 100 }, new ShopItem { prefab = BallPrefab("HeavyBall"), cost = 200 } };
		g.ballDemo = g.ballUpgrades[0].prefab;
		g.defaultScorePopup = Prefab("ScorePopup", typeof(MeshRenderer), typeof(TextMesh));
		g.fxPowershotStart = Prefab("FxPowershotStart", typeof(ParticleSystem));
		g.fxPowershotHit = Prefab("FxPowershotHit", typeof(ParticleSystem));
		g.fxPowershotEndlessHit = Prefab("FxPowershotEndlessHit", typeof(ParticleSystem));
		g.fxStrike = new[] { Prefab("FxStrike", typeof(ParticleSystem)) };
		g.ballHitFx = Prefab("FxBallHit", typeof(ParticleSystem));
		g.toxicFailFx = Prefab("FxToxicFail", typeof(ParticleSystem));
		GameObject arrow = Prefab("TutorialArrow", typeof(Animation), typeof(LineRenderer));
		arrow.transform.position = g.startBallPositions[1];
		TutorialArrow ta = Add<TutorialArrow>(arrow);
		ta.ArrowHead = Go("Head", arrow.transform, 0, 1, 3);
		ta.Line = arrow.GetComponent<LineRenderer>();
		g.tutorialThrowArrow = arrow;

		// Balls thrown out of this volume are lost (the host reports OnTriggerExit); new balls come from the spawn point.
		ShootArea area = Add<ShootArea>(Go("ShootArea", null, 0, 0, -5));
		BoxCollider box = area.gameObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(3, 2, 2);
		area.leftBarrier = Go("LeftBarrier", area.transform, -1.5f);
		area.rightBarrier = Go("RightBarrier", area.transform, 1.5f);
		g.ballSpawnPoint = Add<SpawnPoint>(Go("SpawnPoint", null, 0, 0.5f, -5));
		area.ballSpawnPoint = g.ballSpawnPoint.gameObject;
	}

	static GameObject BallPrefab(string name)
	{
		GameObject go = Prefab(name, typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(AudioSource));
		go.tag = "ball";
		go.layer = LayerMask.NameToLayer("Balls");
		go.GetComponent<SphereCollider>().radius = 0.2f;
		Ball ball = Add<Ball>(go);
		ball.type = DynamicObjectType.Ball;
		ball.score = 1000;
		return go;
	}

	// The in-game GUI, loaded once per level session; MenuManager's object holds everything, as RestartLevel destroys it.
	// Pause, shop and balls menus share the HUD's place (their Back returns without moving the camera), the result screens
	// lie to the side and the GUI camera springs over to them.
	static void BuildGui()
	{
		GameObject root = Go("GUI");
		root.AddComponent<AudioSource>();
		MenuManager mm = Add<MenuManager>(root);
		mm.guiCamera = Go("GUICamera", root.transform, 0, 0, -10);
		Camera cam = mm.guiCamera.AddComponent<Camera>();
		cam.orthographic = true;
		cam.depth = 10;
		mm.touchFX = Prefab("TouchFX", typeof(ParticleSystem), typeof(TouchFX)).GetComponent<TouchFX>();

		MenuObject main = Menu("Main", root.transform, MenuType.GUIMain);
		mm.currentMenu = mm.mainMenu = main;
		Transform hud = Go("Hud", main.transform).transform;
		Transform score = Go("Score", hud, 0, 4.2f).transform;
		mm.scoreText = Text("Text", score);
		mm.scoreTextGlow = Text("Glow", score);
		Transform rival = Go("Rival", hud, 0, 3.5f).transform;
		mm.scoreToBeatNick = Text("Nick", rival);
		mm.scoreToBeatValue = Text("Value", rival);
		mm.scoreMyBest = Text("Best", rival);
		mm.scoreToBeatAvatar = Mesh(Go("Avatar", rival));
		// The endless game's new-record banner, shown once the run beats the best.
		mm.newRecord = Mesh(Go("NewRecord", hud, 0, 2.8f)).gameObject;
		mm.newRecord.SetActive(false);

		MenuObject pause = Menu("Pause", root.transform, MenuType.GUIPause);
		GuiPause gp = Add<GuiPause>(pause.gameObject);
		gp.pivot = Go("Panel", pause.transform);
		gp.plate = Go("Plate", gp.pivot.transform);
		Mesh(gp.plate);
		gp.pivot.AddComponent<Animation>();
		GuiTogglePlate toggle = Add<GuiTogglePlate>(gp.pivot);
		toggle.slideIn = new AnimationClip { name = "Slide_in", length = 0.3f };
		toggle.slideOut = new AnimationClip { name = "Slide_out", length = 0.3f };
		Button("Back", gp.pivot.transform, ButtonType.Back, 0, null, -2, 3);
		Button("Restart", gp.pivot.transform, ButtonType.Restart, 0, null, 0, 3);
		Button("Quit", gp.pivot.transform, ButtonType.Quit, 0, null, 2, 3);
		Button("Pause", main.transform, ButtonType.Pause, 0, pause, 5.5f, 4.2f).pivot = gp.pivot;

		// The shop opens from a HUD button of type Pause; the cans shop opens from the balls menu.
		MenuObject balls = mm.ballSelector = Menu("Balls", root.transform, MenuType.GUIBalls);
		MenuObject shop = Menu("Shop", root.transform, MenuType.GUIShop);
		Button("Shop", main.transform, ButtonType.Pause, 0, balls, -5.5f, 4.2f);
		Button("Upgrade", balls.transform, ButtonType.UpgradeBall, 0, null, -4, 1.5f);
		Button("Skip", balls.transform, ButtonType.SkipLevel, 0, null, -2, 1.5f);
		Button("Powerup1", balls.transform, ButtonType.Powerup, 1, null, 0, 1.5f);
		Button("Powerup2", balls.transform, ButtonType.Powerup, 2, null, 2, 1.5f);
		Button("Cans", balls.transform, ButtonType.None, 0, shop, 4, 1.5f);
		for (int i = 1; i <= 4; i++)
			Button("BuyCans" + i, shop.transform, ButtonType.BuyCans, i, null, 2 * i - 5, 0);
		Button("Back", shop.transform, ButtonType.Back, 0, null, 0, -1.2f);

		MenuObject success = Menu("Success", root.transform, MenuType.GUISuccess, 20);
		success.gameObject.tag = "success";
		success.gameObject.AddComponent<AudioSource>();
		GuiSuccess s = Add<GuiSuccess>(success.gameObject);
		s.slideAnimation = Go("Slide", success.transform).AddComponent<Animation>();
		Transform sp = s.slideAnimation.transform;
		s.mainPlateBody = sp.gameObject.AddComponent<Rigidbody>();
		s.levelNumberText = Text("LevelNumber", sp, 0, 4);
		s.levelScoreText = Text("Text", Go("LevelScore", sp, 0, 3).transform);
		s.ballsBonusText = Text("Text", Go("BallsBonus", sp, 0, 2.5f).transform);
		s.timeBonusText = Text("Text", Go("TimeBonus", sp, 0, 2).transform);
		s.stars = new[] { Star(sp, -1, 1.3f), Star(sp, 0, 1.3f), Star(sp, 1, 1.3f) };
		s.totalScoreText = Text("Total", sp, 0, 0.6f);
		s.hiscoreText = Text("Hiscore", sp, 0, 0);
		s.perfectIcon = Go("Speedy", sp, 2, 0.6f);
		s.hiscoreIcon = Go("NewHiscore", sp, 2, 0);
		s.audioStars = new AudioClip[3];
		Transform navi = (s.slideNaviAnimation = Go("Navi", success.transform, 0, -2.5f).AddComponent<Animation>()).transform;
		Button("Quit", navi, ButtonType.Quit, 0, null, -2);
		Button("Restart", navi, ButtonType.Restart, 0, null, 0);
		Button("Next", navi, ButtonType.Next, 0, null, 2);
		s.slideCommunityAnimation = Go("Slide", Go("Community", success.transform, 0, -4).transform).AddComponent<Animation>();
		Button("Facebook", s.slideCommunityAnimation.transform, ButtonType.Facebook, 0, null, -1);
		Button("Twitter", s.slideCommunityAnimation.transform, ButtonType.Twitter, 0, null, 1);

		MenuObject failed = Menu("Failed", root.transform, MenuType.GUIFailed, 40);
		failed.gameObject.tag = "failed";
		GuiFailed f = Add<GuiFailed>(failed.gameObject);
		f.plate = Go("Plate", failed.transform);
		f.plate.AddComponent<Animation>();
		Button("Quit", failed.transform, ButtonType.Quit, 0, null, -1, -2);
		Button("Restart", failed.transform, ButtonType.Restart, 0, null, 1, -2);

		// The endless game's end screen (tag "classic", handled as a success screen): the run's score, then a new best;
		// Quit or Restart (a new run).
		MenuObject classic = Menu("Classic", root.transform, MenuType.GUISuccess, 60);
		classic.gameObject.tag = "classic";
		classic.gameObject.AddComponent<AudioSource>();
		GuiClassicFinished c = Add<GuiClassicFinished>(classic.gameObject);
		c.slideAnimation = Go("Slide", classic.transform).AddComponent<Animation>();
		Transform cp = c.slideAnimation.transform;
		c.totalScoreText = Text("Total", cp, 0, 2);
		c.bestScoreText = Text("Best", cp, 0, 1);
		c.hiscoreIcon = Go("NewHiscore", cp, 2, 1);
		c.bestScoreFx = Prefab("FxBestScore", typeof(ParticleSystem));
		Transform toBeat = Go("ScoreToBeat", cp).transform;
		c.toBeatNameText = Text("Nick", toBeat);
		c.toBeatScoreText = Text("Value", toBeat);
		c.scoreToBeatAvatar = Mesh(Go("Avatar", toBeat));
		c.slideChallengeAnimation = Go("Challenge", classic.transform, 0, -4).AddComponent<Animation>();
		navi = (c.slideNaviAnimation = Go("Navi", classic.transform, 0, -2.5f).AddComponent<Animation>()).transform;
		Button("Quit", navi, ButtonType.Quit, 0, null, -1);
		Button("Restart", navi, ButtonType.Restart, 0, null, 1);

		// The announcement of a world or endless game a success opened (icon, name); Back goes on as the tapped button would.
		MenuObject unlocked = mm.congratulationsMenu = Menu("Congratulations", root.transform, MenuType.GUIUnlocked, 80);
		GuiCongratulations gc = Add<GuiCongratulations>(unlocked.gameObject);
		gc.pivot = Go("Plate", unlocked.transform);
		gc.pivot.AddComponent<Animation>();
		gc.unlockWorld = Go("World", gc.pivot.transform);
		gc.worldIcon = Mesh(Go("Icon", gc.unlockWorld.transform));
		gc.unlockWorldNameText = Go("Name", gc.unlockWorld.transform, 0, -1).AddComponent<TextMesh>();
		gc.unlockEndless = Go("Endless", gc.pivot.transform);
		gc.endlessIcon = Mesh(Go("Icon", gc.unlockEndless.transform));
		gc.unlockEndlessNameText = Go("Name", gc.unlockEndless.transform, 0, -1).AddComponent<TextMesh>();
		gc.unlockComingSoon = Go("ComingSoon", gc.pivot.transform);
		Button("Back", unlocked.transform, ButtonType.Back, 0, null, 0, -2);
		mm.menuShadowProjector = Go("MenuShadowProjector", root.transform);
		mm.menuShadowProjector.SetActive(false);

		// The tutorial screen: the level's texture on a plate that slides in over the HUD; Back closes it.
		MenuObject tutorial = Menu("Tutorial", root.transform, MenuType.GUITutorial);
		tutorial.gameObject.tag = "tutorial";
		GuiTutorial gt = Add<GuiTutorial>(tutorial.gameObject);
		gt.pivot = Go("Panel", tutorial.transform);
		gt.pivot.AddComponent<Animation>();
		gt.plate = Go("Plate", gt.pivot.transform);
		Mesh(gt.plate);
		GuiTogglePlate tp = Add<GuiTogglePlate>(gt.pivot);
		tp.slideIn = toggle.slideIn;
		tp.slideOut = toggle.slideOut;
		Button("Back", gt.pivot.transform, ButtonType.Back, 0, null, 0, -3);

		foreach (MenuObject m in new[] { pause, balls, shop, success, failed, tutorial })
			m.previousMenu = main.gameObject;
		success.hideMenus = failed.hideMenus = new[] { pause.gameObject };
	}

	// World 1, levels 1 to 3: a pyramid of required cans on a table. LevelSpawner clears a level by its root's name.
	static void BuildLevel_W1_01() { Level(3, 1500, 3000, 4000); }

	// Level 2's lights swing (the sine light setup).
	static void BuildLevel_W1_02() { Level(2, 1000, 2500, 3500).lightSetupType = LightSetupType.Sine; }

	// Level 3 opens with a tutorial screen (its texture is in Resources/Textures/Tutorials).
	static void BuildLevel_W1_03() { Level(2, 1000, 2500, 3500).tutorialTextureName = "TutorialPowershot"; }

	static LevelConfig Level(int rows, int star1, int star2, int star3)
	{
		GameObject level = Go("Level");
		LevelConfig config = Add<LevelConfig>(level);
		config.starScore1 = star1;
		config.starScore2 = star2;
		config.starScore3 = star3;
		Go("BKG", level.transform).AddComponent<ParticleSystem>();
		Go("Table", level.transform, 0, -0.3f, 5).AddComponent<BoxCollider>().size = new Vector3(3, 0.2f, 1);
		for (int row = 0; row < rows; row++)
			for (int i = 0; i < rows - row; i++)
			{
				GameObject go = Go("Can", level.transform, (i - (rows - 1 - row) * 0.5f) * 0.35f, row * 0.45f, 5);
				Mesh(go);
				go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.45f, 0.3f);
				go.AddComponent<Rigidbody>();
				go.AddComponent<AudioSource>();
				Puszka can = Add<Puszka>(go);
				can.type = DynamicObjectType.Can;
				can.score = 250;
			}
		return config;
	}
}
