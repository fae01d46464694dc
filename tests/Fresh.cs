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

// The common start of every test: a fresh engine, fresh save files, and the game's, plug-ins' and device settings'
// statics as they are when the app launches.
public static class Fresh
{
	static readonly string dir = Path.Combine(Path.GetTempPath(), "cans-tests-" + Environment.ProcessId);

	// A new device with nothing saved.
	public static void Start()
	{
		Host.Reset();
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
		Restart();
	}

	// The app is quit and launched again on the given device; every device shares one iCloud store.
	public static void Restart(string device = "A")
	{
		Host.Reset();
		foreach ((FieldInfo f, object value) in launch)
			f.SetValue(null, Copy(value));
		PlayerPrefs.filePath = Path.Combine(dir, device + ".json");
		P31Prefs.filePath = Path.Combine(dir, "icloud.json");
	}

	static readonly List<(FieldInfo, object)> launch = new List<(FieldInfo, object)>();

	// Before any test runs: the launch values of the game's statics, the plug-ins' and the device settings'.
	[ModuleInitializer]
	internal static void KeepLaunchValues()
	{
		IEnumerable<Type> types = typeof(GameSettings).Assembly.GetTypes()
			.Concat(typeof(P31Prefs).Assembly.GetTypes().Where(t => t.Namespace == null))
			.Concat(new[] { typeof(Application), typeof(Screen), typeof(SystemInfo), typeof(iPhoneSettings), typeof(AudioListener), typeof(QualitySettings) });
		foreach (Type t in types.Where(t => !t.Name.StartsWith("<") && !t.ContainsGenericParameters))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					launch.Add((f, Copy(f.GetValue(null))));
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

	// From the main menu the player taps into world 1's level 1 (or, with ButtonType.Classic, its endless game) and waits
	// until the balls lie on the platform.
	public static GameStatusSingleplayer EnterLevel(ButtonType start = ButtonType.Level)
	{
		Player.Tap(Player.Button(ButtonType.Play));
		Wait(MenuType.SelectWorld);
		if (start == ButtonType.Level)
		{
			Player.Tap(Player.Button(ButtonType.World, 1));
			Wait(MenuType.SelectLevel);
		}
		Player.Tap(Player.Button(start, 1));
		Assert.True(Player.WaitFor(() => GameStatusSingleplayer.instance && !Loading.instance && MenuManager.instance.IsInputEnabled()
			&& GameStatusSingleplayer.instance.GetBallsOnPlatform() > 0, 30), "the level did not start");
		return GameStatusSingleplayer.instance;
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
