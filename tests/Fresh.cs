using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The common start of every test: a fresh engine, fresh save files, and the statics of the game, the engine stand-in's
// settings and the plug-in stand-ins as they are at launch; then the host's and the player's common steps.
public static class Fresh
{
	static readonly string dir = Path.Combine(Path.GetTempPath(), "cans-tests-" + Environment.ProcessId);

	// Launch values of statics: the app's (the game's, the engine's, the plug-ins' events) and the services' (plug-ins' data).
	static readonly List<(FieldInfo, object, bool)> launch = new List<(FieldInfo, object, bool)>();

	// A new device with nothing saved, and the plug-ins' services as new.
	public static void Start()
	{
		Host.Reset();
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
		foreach ((FieldInfo f, object value, bool service) in launch)
			if (service)
				f.SetValue(null, Copy(value));
		Restart();
	}

	// The app is quit and launched again on the given device; every device shares one iCloud store and the services.
	public static void Restart(string device = "A")
	{
		Host.Reset();
		foreach ((FieldInfo f, object value, bool service) in launch)
			if (!service)
				f.SetValue(null, Copy(value));
		PlayerPrefs.filePath = Path.Combine(dir, device + ".json");
		P31Prefs.filePath = Path.Combine(dir, "icloud.json");
	}

	// Kept before any test runs; the save files go when the tests end.
	[ModuleInitializer]
	internal static void KeepLaunchValues()
	{
		AppDomain.CurrentDomain.ProcessExit += delegate { if (Directory.Exists(dir)) Directory.Delete(dir, true); };
		IEnumerable<Type> types = typeof(GameSettings).Assembly.GetTypes()
			.Concat(typeof(P31Prefs).Assembly.GetTypes().Where(t => t.Namespace == null))
			.Concat(new[] { typeof(Application), typeof(Screen), typeof(SystemInfo), typeof(iPhoneSettings), typeof(AudioListener) });
		foreach (Type t in types.Where(t => !t.Name.StartsWith("<") && !t.ContainsGenericParameters))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					launch.Add((f, Copy(f.GetValue(null)), t.Assembly == typeof(P31Prefs).Assembly && t.Namespace == null
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType)));
	}

	// A value as new: lists and tables (empty at launch) made anew, other objects copied so a test's changes stay its own.
	static object Copy(object v)
	{
		if (v == null || v is string || v.GetType().IsValueType)
			return v;
		if (v is ICollection)
			return Activator.CreateInstance(v.GetType());
		return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
	}

	// The host boots the game (boot scene first) and plays until the main menu takes input and the loader is gone.
	public static void Boot()
	{
		Scenes.Register();
		Host.LoadScene("Boot");
		Wait(MenuType.Main);
		Assert.True(Player.WaitFor(() => !Loader.instance), "the loader stayed");
	}

	// From the main menu the player taps Play and world 1 and waits for its level select.
	public static void LevelSelect()
	{
		Player.Tap(Player.Button(ButtonType.Play));
		Wait(MenuType.SelectWorld);
		Player.Tap(Player.Button(ButtonType.World, 1));
		Wait(MenuType.SelectLevel);
	}

	// From the main menu the player taps into world 1's level of this number (or, with ButtonType.Classic, its endless
	// game) and waits until the balls lie on the platform.
	public static GameStatusSingleplayer EnterLevel(ButtonType start = ButtonType.Level, int number = 1)
	{
		if (start == ButtonType.Level)
			LevelSelect();
		else
		{
			Player.Tap(Player.Button(ButtonType.Play));
			Wait(MenuType.SelectWorld);
		}
		Player.Tap(Player.Button(start, number));
		Assert.True(Player.WaitFor(() => GameStatusSingleplayer.instance && !Loading.instance && MenuManager.instance.IsInputEnabled()
			&& GameStatusSingleplayer.instance.GetBallsOnPlatform() > 0, 30), "the level did not start");
		return GameStatusSingleplayer.instance;
	}

	// Level 1 of world 1 played from the main menu to its success screen, one ball clearing it.
	public static GameStatusSingleplayer WinLevel()
	{
		GameStatusSingleplayer game = EnterLevel();
		Knock(Throw(), RequiredCans());
		Wait(MenuType.GUISuccess);
		return game;
	}

	// The player throws a ball waiting on the platform out of the shoot area.
	public static Ball Throw()
	{
		GameStatusSingleplayer game = GameStatusSingleplayer.instance;
		Assert.True(Player.WaitFor(() => game.GetBallsOnPlatform() > 0), "no ball to throw");
		Ball ball = game.GetRegisteredObjects().OfType<Ball>().First(b => b && !b.IsThrown());
		Player.Swipe(ball.gameObject, Camera.main, new Vector2(0, 120), 3);
		Player.Leave((ShootArea)UnityEngine.Object.FindObjectOfType(typeof(ShootArea)), ball.gameObject);
		return ball;
	}

	// The level's required cans still standing.
	public static Puszka[] RequiredCans()
	{
		return GameStatusSingleplayer.instance.GetRegisteredObjects().OfType<Puszka>().Where(c => c && c.isRequired).ToArray();
	}

	// The ball hits these cans and knocks them off the table; gives their number.
	public static int Knock(Ball ball, params Puszka[] cans)
	{
		foreach (Puszka can in cans)
		{
			Player.Contact(ball.gameObject, can.gameObject);
			Player.Fall(can.gameObject);
			Host.Step();
		}
		return cans.Length;
	}

	// The host's log shows no exception thrown by a script.
	public static void NoExceptions()
	{
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Exception"));
	}

	// Plays until the menu of this type is shown and takes input.
	public static void Wait(MenuType menu, float seconds = 30)
	{
		Assert.True(Player.WaitFor(() => MenuManager.instance && MenuManager.instance.currentMenu.menuType == menu
			&& MenuManager.instance.IsInputEnabled(), seconds), "no " + menu + " menu");
	}

	// The player sets an option of the Options menu (a MenuOption as the menu holds it).
	public static void Option(OptionType type, bool on)
	{
		MenuOption option = new GameObject(type + "Option").AddComponent<MenuOption>();
		option.type = type;
		option.iconOn = new GameObject("On");
		option.iconOff = new GameObject("Off");
		option.iconOn.AddComponent<MeshRenderer>();
		option.iconOff.AddComponent<MeshRenderer>();
		option.ToggleOption(on);
	}
}
