using System;
using System.IO;
using UnityEngine;
using Xunit;

// Rules of the saved progress: tamper check, unlocks, iCloud merges and the progress reset.
public class SaveRulesTests
{
	public SaveRulesTests() { Fresh.Start(); }

	static GameSettings Settings { get { return GameSettings.instance; } }

	// Stars won in a world's levels in turn, three a level, as the success screen stores them.
	static void WinStars(int world, int stars)
	{
		Settings.selectedWorld = world;
		for (int level = 0; stars > 0; level++, stars -= 3)
		{
			Settings.selectedLevel = level;
			Settings.SetLevelStars(Math.Min(stars, 3));
		}
		Settings.RecalcStars();
	}

	[Fact]
	public void EditedSecureValuesReadAsDefault()
	{
		Fresh.Boot();
		Settings.cansTotal = 5;
		Settings.ballsLevel = 1;
		Settings.statsBallsThrown = 9999;
		Fresh.Restart();
		// While the game is closed: another value's stored text copied over cansTotal, a plain number over ballsLevel.
		PlayerPrefs.SetString(SecurePrefs.Encrypt("cansTotal"), PlayerPrefs.GetString(SecurePrefs.Encrypt("statsBallsThrown")));
		PlayerPrefs.SetString(SecurePrefs.Encrypt("ballsLevel"), "3");
		Fresh.Boot();
		Assert.Equal(0, Settings.cansTotal);
		Assert.Equal(0, Settings.ballsLevel);
		Assert.Equal(9999, Settings.statsBallsThrown);
	}

	[Fact]
	public void UnlockedLevelOnlyRises()
	{
		PlayerPrefsWrapper.SetIntSecure("unlockedLevel1", 0);
		Fresh.Boot();
		Assert.Equal(1, Settings.GetUnlockedLevel());
		Settings.selectedLevel = 3;
		Settings.UnlockLevel();
		Assert.Equal(5, Settings.GetUnlockedLevel());
		Settings.selectedLevel = 0;
		Settings.UnlockLevel();
		Assert.Equal(5, Settings.GetUnlockedLevel());
	}

	[Fact]
	public void WorldUnlocksOnceWhenTotalStarsReachItsThreshold()
	{
		Fresh.Boot();
		int needed = Settings.GetWorldStarsRequired(1);
		WinStars(0, needed - 1);
		Assert.Equal(-1, Settings.CheckWorldUnlocked());
		WinStars(0, needed);
		Assert.Equal(2, Settings.CheckWorldUnlocked());
		Assert.Equal(2, Settings.unlockedWorld);
		Assert.Equal(-1, Settings.CheckWorldUnlocked());
	}

	[Fact]
	public void EndlessUnlocksOnceAtSixtyStarsInAWorld()
	{
		Fresh.Boot();
		WinStars(0, 59);
		Assert.Equal(-1, Settings.CheckEndlessUnlocked());
		WinStars(0, 60);
		Assert.Equal(0, Settings.CheckEndlessUnlocked());
		Assert.True(Settings.IsEndlessUnlocked(0));
		Assert.Equal(-1, Settings.CheckEndlessUnlocked());
	}

	[Fact]
	public void SwitchingICloudOnMergesEachWayToTheGreater()
	{
		Fresh.Boot();
		Fresh.Option(OptionType.iCloud, true);
		Settings.SetLevelScore(0, 5000);
		Fresh.Restart("B");
		Fresh.Boot();
		Settings.SetLevelScore(1, 3000);
		Fresh.Option(OptionType.iCloud, true);
		Assert.Equal(5000, Settings.GetLevelScore(0));
		Assert.Equal(5000, PlayerPrefsWrapper.GetIntSecure("lvlSc0101", 0));
		Assert.Equal(3000, PlayerPrefsWrapper.GetIntSecureCloud("lvlSc0102", 0));
		Assert.Equal(8000, Settings.totalScore);
	}

	[Fact]
	public void ChangeFromAnotherDeviceMergesAtOnceInTheMenu()
	{
		Fresh.Restart("B");
		Fresh.Boot();
		Fresh.Option(OptionType.iCloud, true);
		Settings.SetLevelScore(0, 5000);
		string fromB = File.ReadAllText(P31Prefs.filePath);
		File.Delete(P31Prefs.filePath);
		Fresh.Restart("A");
		Fresh.Boot();
		Fresh.Option(OptionType.iCloud, true);
		Settings.SetLevelScore(1, 3000);
		// A second copy of the settings, in a scene loaded later, wakes and goes.
		GameObject copy = new GameObject("GameSettings");
		copy.SetActive(false);
		copy.AddComponent<GameSettings>().worlds = Settings.worlds;
		copy.SetActive(true);
		// B's store arrives while A shows the menu: it has level 1 and lacks A's level 2.
		File.WriteAllText(P31Prefs.filePath, fromB);
		P31Prefs.synchronize();
		Assert.Equal(5000, Settings.GetLevelScore(0));
		Assert.Equal(5000, PlayerPrefsWrapper.GetIntSecure("lvlSc0101", 0));
		Assert.Equal(3000, PlayerPrefsWrapper.GetIntSecureCloud("lvlSc0102", 0));
	}

	// The save reset from the editor's menu (ResetSave) with iCloud on: the cloud's copies go too, and the sync is off.
	[Fact]
	public void ResetWithICloudOnLeavesNoProgressToMergeBack()
	{
		Fresh.Boot();
		Fresh.Option(OptionType.iCloud, true);
		Settings.SetLevelScore(0, 5000);
		string before = File.ReadAllText(P31Prefs.filePath);
		Settings.ResetSave();
		Assert.Equal(0, PlayerPrefsWrapper.GetIntSecureCloud("lvlSc0101", 0));
		File.WriteAllText(P31Prefs.filePath, before); // the old store comes back from another device
		P31Prefs.synchronize();
		Assert.Equal(0, Settings.GetLevelScore(0));
	}

	[Fact]
	public void ResetClearsProgressButKeepsLanguageSoundMusicAndNews()
	{
		Fresh.Boot();
		Settings.SetLevelScore(0, 5000);
		Settings.cansTotal = 300;
		string firstText = LocalizationManager.singleton.GetText("ID_SYS_021");
		LocalizationManager.singleton.SwitchLanguage();
		string resetText = LocalizationManager.singleton.GetText("ID_SYS_021");
		Assert.NotEqual(firstText, resetText);
		Fresh.Option(OptionType.Sound, false);
		Fresh.Option(OptionType.Music, false);
		IDNews news = new GameObject("News").AddComponent<IDNews>();
		news.newsVersion = 2;
		news.OpenNewsPage();
		EtceteraManager.ClickAlertButton(resetText);
		Fresh.Restart();
		Fresh.Boot();
		Assert.Equal(0, Settings.GetLevelScore(0));
		Assert.Equal(0, Settings.cansTotal);
		Assert.Equal(resetText, LocalizationManager.singleton.GetText("ID_SYS_021"));
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(0, GameSettings.musicVolume);
		Assert.Equal(2, PlayerPrefs.GetInt("NewsVersion"));
	}
}
