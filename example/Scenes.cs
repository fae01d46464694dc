/*
 * Builds every scene of the run in code. Register pairs scene names with builder methods, and each
 * builder creates GameObjects, adds components and wires their references. Add and Prefab pass
 * each new component through Fill, which gives unset serialized fields empty values, so builders
 * can write into nested objects without creating them. The Worlds table is built once in the
 * static constructor and is shared by the boot settings and the slider's range. The small helpers
 * at the end serve both halves of this partial class.
 */
using System;
using System.Reflection;
using UnityEngine;

// The scenes the game loads, as the editor would have saved them: only the objects and inspector values the code reads.
public static partial class Scenes
{
	/// <summary>
	/// This is the distance along x between world plates and the slider's snap step; with five
	/// worlds the plates sit at x 0, 10, 20, 30 and 40.
	/// </summary>
	public const float WorldStep = 10;

	public static readonly WorldName[] Worlds = new WorldName[5];

	static Scenes()
	{
		// For world i = 1, for example, this gives scene W02, name ID_WORLD_2, level name W2,
		// number 2 and unlockWorld 30 from the table. Only world 1 gets classic levels; the rest
		// get an empty array.
		for (int i = 0; i < Worlds.Length; i++)
			Worlds[i] = new WorldName { sceneName = "W0" + (i + 1), fullNameID = "ID_WORLD_" + (i + 1), levelName = "W" + (i + 1),
				levelNum = (i + 1).ToString(), unlockWorld = new[] { 0, 30, 70, 120, 180 }[i], classicLevels = i == 0 ? new[] { "W1_01", "W1_02" } : new string[0], enabled = true };
	}

	public static void Register()
	{
		Host.RegisterScene("Boot", BuildBoot);
		Host.RegisterScene("Menu", BuildMenu);
		Host.RegisterScene("Loading", BuildLoading);
		// Of the worlds, only world 1's scene has a builder, along with its three levels.
		Host.RegisterScene(Worlds[0].sceneName, BuildWorld);
		Host.RegisterScene("GUI", BuildGui);
		Host.RegisterScene("W1_01", BuildLevel_W1_01);
		Host.RegisterScene("W1_02", BuildLevel_W1_02);
		Host.RegisterScene("W1_03", BuildLevel_W1_03);
	}

	// Boot: the singletons that live for the whole run, and the Loader with its splash (kept with it).
	static void BuildBoot()
	{
		GameObject s = Go("GameSettings");
		GameSettings settings = Add<GameSettings>(s);
		// GameSettings holds the same array object as Scenes.Worlds, not a copy.
		settings.worlds = Worlds;
		settings.enableTutorials = true;
		settings.twitterCans = 100;
		settings.customClassicLevels = true;
		settings.lowendDevicesIOS = new[] { iPhoneGeneration.iPhone4 };
		Add<Achievements>(s);
		Add<GameCenterWrapper>(s);
		Add<SocialManager>(s).giftLink = "https://example.com/gift";
		Add<AudioManager>(s);
		Add<QualityManager>(s);
		Add<LocalizationManager>(s).font = new Font();
		Add<Preloader>(s).resourcePaths = new[] { "Localization" };

		GameObject loader = Go("Loader");
		Add<Loader>(loader);
		// The splash is a child of the Loader, so it shares the Loader's lifetime.
		Splash(loader.transform);
	}

	// The splash image over the screen while scenes load; its fade-out follows the launch or the loaded level.
	static void Splash(Transform parent)
	{
		// The image is a child object with a GUITexture. Fade in and fade out share one linear
		// curve and speed 2, and all three device scales are 0.8.
		SplashTexture splash = Add<SplashTexture>(Go("Splash", parent));
		splash.texture = Go("SplashImage", splash.transform).transform;
		splash.texture.gameObject.AddComponent<GUITexture>();
		splash.size = Vector2.one;
		splash.scaleIPad = splash.scaleIPhone = splash.scaleIPhone5 = 0.8f;
		splash.fade = true;
		splash.fadeInAnim = splash.fadeOutAnim = Curve();
		splash.fadeInSpeed = splash.fadeOutSpeed = 2;
	}

	// Menu: camera pivot moved by CameraAnimator (the camera behind it tilted, zoomed and shaken by CameraPivotMove), fade
	// overlay, light, and MenuManager with its menus as children.
	static void BuildMenu()
	{
		GameObject pivot = Go("CameraPivot", null, 0, 0, -5);
		Add<CameraAnimator>(pivot).anim = Curve();
		// With no rotation, the camera sits at world z -9, the pivot's -5 plus its own -4.
		// Camera.main finds it by the MainCamera tag.
		GameObject cam = Go("Main Camera", pivot.transform, 0, 0, -4);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// Shake strength rises from 0 to 1 in the first tenth of the curve and falls back to 0 by
		// its end.
		Add<CameraPivotMove>(cam).shakeModifier = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(1, 0));
		FadeCamera(null);

		GameObject lightGo = Go("MenuLight");
		lightGo.AddComponent<Light>();
		MenuLight light = Add<MenuLight>(lightGo);
		light.halo = Go("Halo", lightGo.transform);
		light.backgroundPlane = Mesh(Go("Background", null, 0, 0, 20));
		// The background's own camera follows a tenth of the menu camera's travel (MenuBkgCameraAnim).
		GameObject bkgCam = Go("BackgroundCamera", null, 0, 0, -10);
		bkgCam.AddComponent<Camera>();
		Add<MenuBkgCameraAnim>(bkgCam).renderQueue = new GameObject[0];

		GameObject mmGo = Go("MenuManager");
		AudioSource music = mmGo.AddComponent<AudioSource>();
		music.clip = new AudioClip { name = "MenuMusic", length = 60 };
		music.loop = true;
		MenuManager mm = Add<MenuManager>(mmGo);
		// guiCamera holds the pivot object, not a Camera; the Options drag later finds the camera
		// among the pivot's children.
		mm.guiCamera = pivot;
		mm.touchFX = Prefab("TouchFX", typeof(ParticleSystem), typeof(TouchFX)).GetComponent<TouchFX>();
		mm.unlockAll = Go("UnlockAll", mmGo.transform, 0, -60);
		Mesh(mm.unlockAll);
		mm.unlockAll.AddComponent<BoxCollider>();

		// The menus are spread out in space: worlds at the origin, levels at y 15, main at y 30,
		// and options and info 20 units to either side of main.
		MenuObject main = Menu("Main", mmGo.transform, MenuType.Main, 0, 30);
		MenuObject worlds = Menu("Worlds", mmGo.transform, MenuType.SelectWorld);
		MenuObject levels = Menu("Levels", mmGo.transform, MenuType.SelectLevel, 0, 15);
		// The main menu is current from the start, which is what the program's first wait for the
		// Main menu checks.
		mm.currentMenu = mm.mainMenu = main;
		mm.worldSelector = worlds;
		mm.levelSelector = levels;
		Button("Play", main.transform, ButtonType.Play, 0, worlds);
		Button("Achievements", main.transform, ButtonType.Achievements, 0, null, -2, 1.5f);
		Button("Leaderboards", main.transform, ButtonType.Leaderboards, 0, null, 2, 1.5f);
		BuildOptions(mm, Menu("Options", mmGo.transform, MenuType.Options, -20, 30));
		BuildInfo(mm, Menu("Info", mmGo.transform, MenuType.Info, 20, 30));

		MenuSlider slider = Add<MenuSlider>(worlds.gameObject);
		BoxCollider area = worlds.gameObject.AddComponent<BoxCollider>();
		// The slide area spans x -10 to 50 (centre 20, width 60), one step beyond the first and
		// last plates. The range 10 × 4 = 40 ends at the last plate.
		area.center = new Vector3(WorldStep * 2, 0, 1);
		area.size = new Vector3(WorldStep * 6, 8, 0.1f);
		slider.step = WorldStep;
		slider.range = WorldStep * (Worlds.Length - 1);
		slider.guiCamera = pivot;
		// The HUD hangs under the pivot 8.9 units in front of the camera (4.9 minus -4), so it
		// moves with the camera.
		GameObject hud = Go("WorldHud", pivot.transform, 0, 0, 4.9f);
		slider.homeIcon = Add<MenuBack>(Go("Home", hud.transform));
		slider.homeIcon.gameObject.AddComponent<Animation>();
		slider.homeIcon.button = Button("Back", slider.homeIcon.transform, ButtonType.Back, 0, main, -3.4f, 2.5f);
		slider.homeIcon.button.transform.localScale = Vector3.one * 0.5f;
		GameObject fxUpdate = Prefab("FxUpdate", typeof(ParticleSystem));
		slider.dots = new GuiDot[Worlds.Length];
		for (int i = 0; i < Worlds.Length; i++)
		{
			// The dots sit at x -0.8 to 0.8 in 0.4 steps, and each has an intValue equal to its
			// world number.
			MenuButton dot = Button("Dot" + (i + 1), hud.transform, ButtonType.Dot, i + 1, null, (i - 2) * 0.4f, -2.6f);
			dot.transform.localScale = Vector3.one * 0.3f;
			slider.dots[i] = Add<GuiDot>(dot.gameObject);
			slider.dots[i].icon = Mesh(Go("Icon", dot.transform));
			slider.dots[i].highlight = Mesh(Go("Highlight", dot.transform));
			WorldPlate(worlds.transform, i, levels, fxUpdate);
		}

		// Small, below the last row of tiles (a pressed button sinks; the tile behind must not take the touch).
		Button("Back", levels.transform, ButtonType.Back, 0, worlds, -3, -2.6f).transform.localScale = Vector3.one * 0.5f;
		Button("Scores", levels.transform, ButtonType.Scores, 0, null, 3, -2.6f).transform.localScale = Vector3.one * 0.5f;
		// The news button asks for push notifications; it hides once they are on.
		mm.notificationsButtons = new[] { Button("News", levels.transform, ButtonType.News, 0, null, -1.5f, -2.7f).gameObject };
		mm.notificationsButtons[0].transform.localScale = Vector3.one * 0.5f;
		// Twenty level tiles, five to a row.
		for (int n = 1; n <= 20; n++)
			LevelTile(levels.transform, n);
	}

	// Options: sound, music and iCloud toggles, reset (after the alert), language, gift link, the credits scroll with a can,
	// and a drag that goes back.
	static void BuildOptions(MenuManager mm, MenuObject options)
	{
		Button("Options", mm.mainMenu.transform, ButtonType.Options, 0, options, -2, -1.5f);
		MenuButton back = Button("Back", options.transform, ButtonType.Back, 0, mm.mainMenu, -3, -2.4f);
		Button("Reset", options.transform, ButtonType.Restart, 0, null, 2, -1.5f);
		Text("Name", Button("Language", options.transform, ButtonType.SwitchLanguage, 0, null, 0, -1.5f).transform)
			.gameObject.AddComponent<LocalizationTextMesh>().textID = "ID_LANGUAGE";
		Button("Gift", options.transform, ButtonType.Gift, 0, null, 2, 1.5f);
		OptionType[] types = { OptionType.Sound, OptionType.Music, OptionType.iCloud };
		for (int i = 0; i < types.Length; i++)
		{
			MenuOption option = Add<MenuOption>(Button(types[i].ToString(), options.transform, ButtonType.Option, 0, null, -2 + 2 * i, 0.3f).gameObject);
			option.type = types[i];
			// Sound and music start on; the third toggle starts off.
			option.on = types[i] != OptionType.iCloud;
			option.iconOn = Mesh(Go("On", option.transform)).gameObject;
			option.iconOff = Mesh(Go("Off", option.transform)).gameObject;
		}
		mm.credits = Go("Credits", options.transform, 0, 0, 2);
		MenuScroll scroll = Add<MenuScroll>(mm.credits);
		scroll.scrollCollider = mm.credits.AddComponent<BoxCollider>();
		GameObject can = Go("MenuCan", mm.credits.transform, 2, -1);
		can.layer = LayerMask.NameToLayer("Dynamic");
		Mesh(can);
		can.AddComponent<BoxCollider>();
		can.AddComponent<Rigidbody>();
		scroll.cans = new[] { Add<MenuCan>(can) };
		// A drag across the menu's upper half to the left presses Back.
		MenuDrag drag = Add<MenuDrag>(Go("Drag", options.transform, 0, 1.5f, 1));
		drag.gameObject.AddComponent<BoxCollider>().size = new Vector3(8, 2, 0.1f);
		// GetComponentInChildren also checks the pivot itself, which has no Camera, so it returns
		// the main camera beneath it.
		drag.guiCamera = mm.guiCamera.GetComponentInChildren<Camera>();
		drag.activateLeft = back;
	}

	// Info: total stars, score and speedy levels, challenge, leaderboard, news page, and the score to beat.
	static void BuildInfo(MenuManager mm, MenuObject info)
	{
		// The Info button has type News but opens the info menu through activateMenu.
		Button("Info", mm.mainMenu.transform, ButtonType.News, 0, info, 2, -1.5f);
		Button("Back", info.transform, ButtonType.Back, 0, mm.mainMenu, -3, -2.4f);
		Button("Leaderboards", info.transform, ButtonType.Leaderboards, 0, null, 0, -1.5f);
		Button("News", info.transform, ButtonType.News, 0, null, -2, -1.5f);
		MenuInfo mi = Add<MenuInfo>(info.gameObject);
		mi.challengeButton = Button("Challenge", info.transform, ButtonType.ChallengeFriends, 0, null, 2, -1.5f);
		mi.collectedStars = Text("Stars", info.transform, 0, 2);
		mi.totalScore = Text("Score", info.transform, 0, 1.5f);
		mi.speedyValue = Text("Speedy", info.transform, 0, 1);
		Transform rival = Go("ScoreToBeat", info.transform, 0, 0.5f).transform;
		mi.scoreToBeatNick = Text("Nick", rival);
		mi.scoreToBeatNick.gameObject.AddComponent<LocalizationTextMesh>().textID = "ID_NO_RIVAL";
		mi.scoreToBeatValue = Text("Value", rival);
		mi.scoreToBeatAvatar = Mesh(Go("Avatar", rival));
		// The menu manager's news page and the info menu's news icon are the same component.
		mm.newsPage = mi.iDNews = Add<IDNews>(Go("NewsIcon", info.transform, -2, -1));
		mi.iDNews.newsUrl = "https://example.com/news";
		mi.iDNews.iconAnimation = mi.iDNews.gameObject.AddComponent<Animation>();
	}

	static void WorldPlate(Transform parent, int i, MenuObject levels, GameObject fxUpdate)
	{
		// Plate i sits at x = i × WorldStep under the worlds menu, so plate 3 (i = 2) is at x 20.
		Transform p = Go("World" + (i + 1), parent, i * WorldStep).transform;
		p.gameObject.AddComponent<AudioSource>();
		MenuWorld w = Add<MenuWorld>(p.gameObject);
		MenuButton classic = Button("Classic", p, ButtonType.Classic, i + 1, null, 0, -1.6f);
		// Both plate buttons carry the world number. Only Play opens the level menu, and it comes
		// first in buttons.
		w.buttons = new[] { Button("Play", p, ButtonType.World, i + 1, levels), classic };
		Button("Leaderboards", classic.transform, ButtonType.Leaderboards, 0, null, 1.5f);
		foreach (MenuButton b in w.buttons)
			b.lockIcon = Go("Lock", b.transform);
		w.score = Text("Score", p, 0, 1);
		w.scoreClassic = Text("ScoreClassic", classic.transform);
		w.scoreClassicAndroid = Text("ScoreClassicAndroid", classic.transform);
		w.stars = Text("Stars", p, 0, 2);
		w.starsEndlessUnlock = Text("StarsEndless", p, 0, -3);
		w.starIcon = Star(p, -1, 2);
		w.fxUpdate = fxUpdate;
		w.required = Text("Required", Go("RequiredPlate", p).transform);
		w.padlock = Go("Padlock", p);
		w.padlock.AddComponent<Rigidbody>();
		Mesh(w.padlock);
		Add<PadlockAnimator>(w.padlock);
		PadlockChainShake shake = Add<PadlockChainShake>(w.padlock);
		shake.shakeModifier = Curve();
		shake.amplitude = new Vector3(0.1f, 0.1f, 0);
		w.padlockDest = Add<PadlockExplosion>(Go("PadlockDest", p));
		w.padlockDest.gameObject.AddComponent<Animation>();
		w.padlockDest.unlockFx = w.padlockDest.explosionFx = fxUpdate;
		w.padlockDest.explosionFxPivot = w.padlockDest.gameObject;
		w.padlockDest.animationDelay = w.padlockDest.explosionDelay = w.padlockDest.destroyDelay = 0.5f;
		w.padlockDest.explosionForce = w.padlockDest.explosionRadius = 5;
		GameObject shackle = Go("Shackle", w.padlockDest.transform, 0, 0.5f);
		shackle.AddComponent<BoxCollider>();
		shackle.AddComponent<Rigidbody>().isKinematic = true;
		// The padlock's destruction rig stays inactive once its fields are set.
		w.padlockDest.gameObject.SetActive(false);
		w.padlockEndless = Go("PadlockEndless", p, 0, -1.6f);
		w.plateEndless = Go("PlateEndless", p, 0, -1.6f);
		w.plateEndless.AddComponent<Animation>();
		Transform rival = Go("ScoreToBeat", classic.transform).transform;
		w.scoreToBeatNick = Text("Nick", rival);
		w.scoreToBeatNick.gameObject.AddComponent<LocalizationTextMesh>().textID = "ID_NO_RIVAL";
		w.scoreToBeatValue = Text("Value", rival);
		w.scoreToBeatAvatar = Mesh(Go("Avatar", rival));
		w.scoreToBeatIOS = rival.gameObject;
		w.scoreToBeatAndroid = Go("ScoreToBeatAndroid", p);
		w.lightColor = Color.white;
		// Light intensity grows by 0.5 per world: 1 for world 1, up to 3 for world 5.
		w.lightIntensity = 1 + i * 0.5f;
		w.lightRange = 20;
	}

	// A level tile: the button, its lock, the face that flips between stars and score, name and speedy badge.
	static void LevelTile(Transform parent, int n)
	{
		// Tiles fill a 5-column grid from left to right: x = -3 + 1.5 × column and y = 1.8 - 1.2 ×
		// row. Level 7 is column 1, row 1, at (-1.5, 0.6). Level 20 is at (3, -1.8), above the
		// buttons at y -2.6.
		MenuButton b = Button("Level" + n, parent, ButtonType.Level, n, null, -3 + 1.5f * ((n - 1) % 5), 1.8f - 1.2f * ((n - 1) / 5));
		b.lockIcon = Go("Lock", b.transform);
		MenuLevel tile = Add<MenuLevel>(b.gameObject);
		Transform face = Go("Face", b.transform).transform;
		tile.score = Text("Score", face);
		// Three stars sit at x -0.3, 0 and 0.3 on the tile's face.
		tile.stars = new[] { Star(face, -0.3f), Star(face), Star(face, 0.3f) };
		tile.levelName = Go("Name", b.transform);
		Mesh(tile.levelName);
		tile.speedySticker = Go("Speedy", b.transform);
		Mesh(tile.speedySticker);
		tile.speedySticker.AddComponent<Animation>();
	}

	// Loading: the overlay that loads Loading.loadLevel, with the localised "Loading..." and the splash meanwhile.
	static void BuildLoading()
	{
		GameObject go = Go("Loading");
		Loading loading = Add<Loading>(go);
		loading.guiText = go.AddComponent<GUIText>();
		// The text material uses the built-in GUI text shader, found by name.
		loading.guiText.material = new Material(Shader.Find("GUI/Text Shader"));
		loading.textID = "ID_LOADING";
		loading.textColor = Color.white;
		Splash(go.transform);
	}

	// The full-screen fade overlay (tag "cameraFX"): its own camera and a quad, black until the first fade in.
	static CameraFX FadeCamera(Transform parent)
	{
		GameObject go = Go("CameraFX", parent);
		go.tag = "cameraFX";
		// Depth 20 draws this camera after the lower-depth cameras, and the black quad 1 unit
		// ahead covers the view.
		go.AddComponent<Camera>().depth = 20;
		Mesh(Go("Overlay", go.transform, 0, 0, 1)).material.color = Color.black;
		CameraFX fx = Add<CameraFX>(go);
		// These animation objects exist only because Add filled the [Serializable] fields. Each
		// gets a linear curve, 0.5 s and a black target; fade in is then changed to clear.
		foreach (CustomAnimation a in new[] { fx.animFadeIn, fx.animFadeOut, fx.animFlash, fx.animAmbientIn, fx.animAmbientOut })
		{
			a.curve = Curve();
			a.time = 0.5f;
			a.targetColor = Color.black;
		}
		fx.animFadeIn.targetColor = Color.clear;
		fx.animFlash.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)); // up to the colour and back
		return fx;
	}

	// ---- helpers shared with ScenesLevel.cs ----

	static AnimationCurve Curve() { return AnimationCurve.Linear(0, 0, 1, 1); }

	static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		// The parent is set before localPosition, so x, y and z are relative to it; without a
		// parent they are world coordinates.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// A renderer with its own material, as every renderer in a scene has one.
	static Renderer Mesh(GameObject go)
	{
		Renderer r = go.AddComponent<MeshRenderer>();
		// Each renderer gets a new Diffuse material named after its object.
		r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = go.name };
		return r;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		// Components added to a prefab get the same defaults that Add gives.
		GameObject go = Host.Prefab(name);
		foreach (Type t in components)
			Fill(go.AddComponent(t));
		return go;
	}

	// AddComponent, then what Unity's scene loader gives every serialized field the scene file leaves out: empty arrays,
	// lists and strings, empty curves and new [Serializable] objects (object references stay null).
	static T Add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		Fill(c);
		return c;
	}

	static void Fill(object o)
	{
		// Walks from the object's type up through its base classes while they belong to the game's
		// assembly, so Unity's own base classes are not touched. Only the public instance fields
		// each class declares are visited.
		for (Type t = o.GetType(); t.Assembly == typeof(GameSettings).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				// Fields that are marked NonSerialized, already set, holding Unity objects or of a
				// value type are left as they are.
				if (f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(o) != null || typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsValueType)
					continue;
				// A string becomes empty and an array becomes zero-length. An AnimationCurve, or a
				// [Serializable] class with a parameterless constructor, gets a new instance; any
				// other field stays null.
				object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
					: (ft == typeof(AnimationCurve) || ft.IsDefined(typeof(SerializableAttribute), false)) && ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : null;
				f.SetValue(o, v);
				// New instances of the game's own types are filled in turn, so nested settings
				// such as the audio data that BuildWorld edits already exist.
				if (v != null && ft.Assembly == typeof(GameSettings).Assembly)
					Fill(v);
			}
	}

	static CustomTextMesh Text(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = Go(name, parent, x, y);
		Mesh(go);
		go.AddComponent<TextMesh>();
		return Add<CustomTextMesh>(go);
	}

	static MenuButton Button(string name, Transform parent, ButtonType type, int value, MenuObject activate, float x = 0, float y = 0)
	{
		GameObject go = Go(name, parent, x, y);
		go.layer = LayerMask.NameToLayer("GUI");
		go.AddComponent<BoxCollider>();
		MenuButton b = Add<MenuButton>(go);
		b.buttonType = type;
		// Player.Button looks buttons up by type and this value; asking with 0 accepts any value.
		b.intValue = value;
		b.activateMenu = activate;
		return b;
	}

	static MenuObject Menu(string name, Transform parent, MenuType type, float x = 0, float y = 0)
	{
		MenuObject m = Add<MenuObject>(Go(name, parent, x, y));
		m.menuType = type;
		return m;
	}

	static GuiStar Star(Transform parent, float x = 0, float y = 0)
	{
		// Only the on child gets a renderer; the menus count lit stars by whether on is active.
		GuiStar star = Add<GuiStar>(Go("Star", parent, x, y));
		star.on = Go("on", star.transform).transform;
		star.off = Go("off", star.transform).transform;
		Mesh(star.on.gameObject);
		return star;
	}
}
