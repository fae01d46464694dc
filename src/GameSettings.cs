/*
 * Holds the game's inspector configuration and the player's saved progress in one persistent
 * component. Each progress property writes through to PlayerPrefs, SecurePrefs or
 * PlayerPrefsWrapper on every set. Per-world data lives in the WorldSettings array built by Load,
 * and most accessors clamp the world and level indices first. Awake also sizes touch input to the
 * screen, picks the quality level and restores audio. When iCloud is on, cloud and local values
 * merge by keeping the higher one. Save pushes totals to GameCenterWrapper.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameSettings : MonoBehaviour
{
	public bool enableTutorials;
	public bool demoVersion = false;
	
	/// <summary>
	/// Levels per world. The accessors below clamp level indices to 0..19 to match.
	/// </summary>
	private const int MAX_LEVELS = 20;

	public float timeBonus = 1000;
	/// <summary>
	/// Replaced in Awake by worlds.Length, and used as the length of worldSettings.
	/// </summary>
	int maxWorlds = 5;
	/// <summary>
	/// GetLevelsNum reports one level for this world index and every later one.
	/// </summary>
	public int commingSoonWorld = 4;
	public bool buildForScreenshots;
	public bool leftHandedPlayer = false;

	/// <summary>
	/// Count of entries in worlds whose enabled flag is set, computed in Awake.
	/// </summary>
	private int activeWorlds = 0;
	public WorldName[] worlds;
	
	/// <summary>
	/// Reward added by AddTwitterCans.
	/// </summary>
	public int twitterCans;
	public int facebookCans;
	public string moreGamesIOS;
	public string moreGamesAndroid;
	
	/// <summary>
	/// One entry per world, created and initialised in Load.
	/// </summary>
	[HideInInspector] public WorldSettings[] worldSettings;
	
	public static GameSettings instance;
	
	/// <summary>
	/// Recomputed by RecalcStats and RecalcStars.
	/// </summary>
	[HideInInspector] public int totalStars;
	[HideInInspector] public int totalScore;
	
	[HideInInspector] public bool isNewGame;
	[HideInInspector] public bool randomClassicLevels;
	public bool customClassicLevels;
	/// <summary>
	/// Screen diagonal in inches, computed in Awake. It is 24 until then.
	/// </summary>
	public static float screenSize = 24;
	public static float dpi;
	// Determines less effects mode. Easy effects
	public static bool hiendDevice = true;
	public iPhoneGeneration[] lowendDevicesIOS;
	
	/// <summary>
	/// Read from "EnableiCloud" in Awake, before Load, so the first merge already knows whether
	/// cloud sync is on.
	/// </summary>
	public static bool useICloud = false;
	
	// Volume
	public static float masterVolume;
	/// <summary>
	/// Set to 0 or 1 from the stored switches.
	/// </summary>
	public static float musicVolume;
	
	// Backing data for iapUnlockAll
	private bool iapUnlockAll_local = false;
	// Backing data for unlockedWorld
	private int unlockedWorld_local;
	/// <summary>
	/// A 1-based count of unlocked worlds. The setter saves locally and, when iCloud is on, to the
	/// cloud as well.
	/// </summary>
	public int unlockedWorld
	{
		get
		{
			return unlockedWorld_local;
		}
		set
		{
			unlockedWorld_local = value;
			PlayerPrefsWrapper.SetIntSecure("unlockedWorld", unlockedWorld_local);
			if (useICloud) {
				PlayerPrefsWrapper.SetIntSecureCloud("unlockedWorld", unlockedWorld_local);
			}
		}
	}
	
	// True if all dlc worlds are unlocked and available to play
	public bool iapUnlockAll {
		get {
			return iapUnlockAll_local;
		}
		set {
			iapUnlockAll_local = value;
            if (value) {
                PlayerPrefsWrapper.SetIntSecureCloud("iap_UnlockAll", 1);
            }
		    PlayerPrefsWrapper.SetIntSecure("iap_UnlockAll", ((value) ? 1 : 0));
		}
	}

	// Backing data for ballsLevel
	private int ballsLevel_local = 0;

	public int ballsLevel
	{
		get {
			// The demo build always reports 3, whatever is stored.
			if ( demoVersion ) return 3;
			return ballsLevel_local;
		}
		set {
			ballsLevel_local = value;
			SecurePrefs.SetInt("ballsLevel", value);
		}
	}
	
	// Backing data for cansTotal
	private int cansTotal_local = 0;
	
	/// <summary>
	/// Each of these counters saves to SecurePrefs on every assignment.
	/// </summary>
	public int cansTotal
	{
		get {
			return cansTotal_local;
		}
		set {
			cansTotal_local = value;
			SecurePrefs.SetInt("cansTotal", value);
		}
	}
	
	// Backing data for statsCansKnocked
	private int statsCansKnocked_local = 0;
	
	public int statsCansKnocked
	{
		get {
			return statsCansKnocked_local;
		}
		set {
			statsCansKnocked_local = value;
			SecurePrefs.SetInt("statsCansKnocked", value);
		}
	}

	// Backing data for statsBallsThrown
	private int statsBallsThrown_local = 0;

	public int statsBallsThrown
	{
		get {
			return statsBallsThrown_local;
		}
		set {
			statsBallsThrown_local = value;
			SecurePrefs.SetInt("statsBallsThrown", value);
		}
	}
	
	// Backing data for selectedWorld
	private int selectedWorld_local = 0;
	
	/// <summary>
	/// Saved to plain PlayerPrefs. The clamping getters below assign back through this setter, so
	/// each clamp also writes the key.
	/// </summary>
	public int selectedWorld
	{
		get {
			return selectedWorld_local;
		}
		set {
			selectedWorld_local = value;
			PlayerPrefs.SetInt("selectedWorld", value);
		}
	}
	
	// Backing data for selectedLevel
	private int selectedLevel_local = 0;
	
	public int selectedLevel
	{
		get {
			return selectedLevel_local;
		}
		set {
			selectedLevel_local = value;
			PlayerPrefs.SetInt("selectedLevel", value);
		}
	}
	
	void Awake()
	{
		useICloud = false;
		maxWorlds = worlds.Length;
		activeWorlds = 0;
		iCloudKeysChangedList = new List<string>();
		foreach (WorldName world_name in worlds)
			activeWorlds += (world_name.enabled) ? 1 : 0;
		
		useICloud = (PlayerPrefs.GetInt("EnableiCloud", 0) == 0) ? false : true;

		worldSettings = null;

		// Apply resolution multipler for certain low resolution devices
		float k_multiplier = 1.0f;

		// Scales dpi for these models relative to a reference height. Example: an iPod4 reporting
		// height 480 gets 480 / 960 = 0.5.
		if (SystemInfo.deviceModel.Contains("iPad3")) {
			k_multiplier = (float)Screen.height / 2048.0f;
		} else if (SystemInfo.deviceModel.Contains("iPod4") || SystemInfo.deviceModel.Contains("iPhone3")) {
			k_multiplier = (float)Screen.height / 960.0f;
		}

		float scr_w = (float)Screen.width;
		float scr_h = (float)Screen.height;
		dpi = Screen.dpi;

		dpi *= k_multiplier;
		// Screen.dpi can report 0, so a fixed value is used instead.
		if (dpi <= 0.0f) {
			dpi = 94.34f;
		}

		// Example: 960×640 at 326 dpi gives √(960² + 640²) / 326 ≈ 3.54 inches and a margin of ≈
		// 0.42. The branches below replace this margin with fixed values for the listed models.
		screenSize = Mathf.Sqrt(scr_w * scr_w + scr_h * scr_h) / dpi;
		Ball.powerShotMargin = screenSize / 8.5f;
		print("SystemInfo.deviceModel: " + SystemInfo.deviceModel);
		print("SystemInfo.graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
		print("Resolution mult.: " + k_multiplier);

		// Power swipe margins

		// iPhone5
		if (iPhoneSettings.generation == iPhoneGeneration.iPhone5 || iPhoneSettings.generation == iPhoneGeneration.iPodTouch5Gen ) {
			Ball.powerShotMargin = 0.50f;

		// iPhone4S, iPhone4
		} else if (iPhoneSettings.generation == iPhoneGeneration.iPhone4 || iPhoneSettings.generation == iPhoneGeneration.iPhone4S || iPhoneSettings.generation == iPhoneGeneration.iPhone3GS || iPhoneSettings.generation == iPhoneGeneration.iPodTouch3Gen || iPhoneSettings.generation == iPhoneGeneration.iPodTouch4Gen) {
			Ball.powerShotMargin = 0.42f;

		// iPads
		} else if (SystemInfo.deviceModel.Contains("iPad")) {
			Ball.powerShotMargin = 1.1f;
		}

		Time.timeScale = 1.0f;
		// Awake runs on every copy of this component, so the screen setup above always runs, but a
		// second copy destroys itself here and stops, so only the first survives scene loads and
		// subscribes to the events below.
		if( instance ) {
			DestroyImmediate(gameObject);
			return;
		} else {
			instance = this;
			DontDestroyOnLoad(gameObject);
			
			// To back button go back properly to World screen
			if (Application.loadedLevelName == "Menu")
				selectedWorld = -1;

			// Load before recalc/usage
			if (worldSettings == null || worldSettings.Length != maxWorlds) {
				Load();
				RecalcStats();
			}
		}
		
		// subscribe to these events to get a notifaction after the keyValueStore syncronize we requested on startup finishes
		iCloudManager.keyValueStoreDidChangeEvent += EvKeyValueStoreDidChange;
		SocialManager.EventFacebookMessageSent += EvFacebookMessageSent;
		SocialManager.EventTwitterMessageSent += EvTwitterMessageSent;
		
		// Found comparing resolution and FPS on the device 
		foreach (iPhoneGeneration ipg in lowendDevicesIOS) {
			if (iPhone.generation == ipg) {
				hiendDevice = false;
				QualitySettings.SetQualityLevel(0);
				break;
			}
		}

		Input.multiTouchEnabled = true;
		// The stored switch is 0 or 1, so the volume becomes silent or full. EnableSound does not
		// write this key.
		float savedVolume = Mathf.Clamp01(PlayerPrefs.GetInt("EnableSound", 1));
		AudioListener.volume = masterVolume = savedVolume;
		musicVolume = Mathf.Clamp01(PlayerPrefs.GetInt("EnableMusic", 1));

		// The extra camera clears to magenta behind everything, and its culling mask of 0 means it
		// draws no objects.
		if (buildForScreenshots) {
			gameObject.AddComponent<Camera>();
			camera.clearFlags = CameraClearFlags.Color;
			camera.backgroundColor = new Color(1.0f, 0.0f, 1.0f, 1.0f);
			camera.depth = -10;
			camera.cullingMask = 0;
		}
	}

	private void OnDisable()
	{
		// Applies cloud changes that were held back during gameplay.
		if (iCloudKeysChanged) {
			MergeICloudData();
		}
	}
	
	private void OnDestroy()
	{
		// Stop listening for Apple Messages
		iCloudManager.keyValueStoreDidChangeEvent -= EvKeyValueStoreDidChange;
		SocialManager.EventFacebookMessageSent -= EvFacebookMessageSent;
		SocialManager.EventTwitterMessageSent -= EvTwitterMessageSent;
	}
	
	private void OnApplicationPause(bool bPause)
	{
		// Before the preloader finishes, pausing leaves audio alone. On resume, volume comes back
		// from the stored switch.
		if (Preloader.isFinished) {
			if (bPause) {
				AudioListener.volume = masterVolume = 0.0f;
				AudioListener.pause = true;
			} else {
				float savedVolume = Mathf.Clamp01(PlayerPrefs.GetInt("EnableSound", 1));
				AudioListener.volume = masterVolume = savedVolume;
				AudioListener.pause = false;
			}
		}
	}
	
	public int GetActiveWorldsNum()
	{
		return activeWorlds;
	}
	
	public int GetWorldScore(int world)
	{
		// Negative indices, such as the -1 set in the menu, become 0.
		world = Mathf.Clamp(world, 0, maxWorlds);
		return worldSettings[world].GetScore();
	}

	public int GetWorldScoreClassic(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		return worldSettings[world].GetScoreClassic();
	}

	public int GetWorldStars(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		return worldSettings[world].GetStars();
	}
	
	public int GetCurrentWorldScore()
	{
		// Writing the clamped value back also saves selectedWorld to PlayerPrefs.
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		return worldSettings[selectedWorld].GetScore();
	}
	
	public int GetPrevWorldScore(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		return worldSettings[world].GetPrevScore();
	}
	
	public void ResetPrevLevelScore(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		// Copies the current stars into prevStars, so the next comparison starts from the present
		// count.
		worldSettings[selectedWorld].levelSettings[level].prevStars = worldSettings[selectedWorld].levelSettings[level].stars;
	}
	
	public void ResetPrevLevelSpeedy(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		worldSettings[selectedWorld].levelSettings[level].prevSpeedy = worldSettings[selectedWorld].levelSettings[level].speedy;
	}
	
	public void ResetPrevWorldScore(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		worldSettings[world].ResetPrevScore();
	}

	public int GetCurrentWorldStars()
	{
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		return worldSettings[selectedWorld].GetStars();
	}
	
	public int GetPrevWorldStars(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		return worldSettings[world].GetPrevStars();
	}
	
	public void ResetPrevWorldStars(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		worldSettings[world].ResetPrevStars();
	}
		
	public int GetWorldStarsRequired(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		return worlds[world].unlockWorld;
	}
	
	/// <summary>
	/// Counts speedy flags over every world and all 20 levels.
	/// </summary>
	public int GetSpeedyCount()
	{
		int speedyCount = 0;
		for (int i=0; i<maxWorlds; i++) {
			LevelSettings[] level_settings = worldSettings[i].levelSettings;
			for (int j=0; j<MAX_LEVELS; ++j) {
				speedyCount += (level_settings[j].speedy) ? 1 : 0;
			}
		}
		return speedyCount;
	}

	public int GetLevelStars(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		
		// Stars are stored up to 4 (see GetLevelPerfect), so a perfect level reads as 3 here.
		return Mathf.Clamp(worldSettings[selectedWorld].levelSettings[level].stars, 0, 3);
	}
	
	public bool GetLevelSpeedy(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);

		return worldSettings[selectedWorld].levelSettings[level].speedy;
	}
	
	public void SetLevelSpeedy()
	{
		selectedLevel = Mathf.Clamp(selectedLevel, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		worldSettings[selectedWorld].levelSettings[selectedLevel].speedy = true;
	}
	
	public bool GetPrevLevelSpeedy(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		return worldSettings[selectedWorld].levelSettings[level].prevSpeedy;
	}


	public int GetPrevLevelStars(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		
		return Mathf.Clamp(worldSettings[selectedWorld].levelSettings[level].prevStars, 0, 3);
	}
	
	public void ResetPrevLevelStars(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		worldSettings[selectedWorld].levelSettings[level].prevStars = worldSettings[selectedWorld].levelSettings[level].stars;
	}
	
	public bool GetLevelPerfect(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		return worldSettings[selectedWorld].levelSettings[level].stars == 4;
	}
	
	public void SetLevelScore(int level, int val)
	{
		level = Mathf.Clamp(level, 0, 19);
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		// Keeps the best score and never lowers it.
		if( worldSettings[selectedWorld].levelSettings[level].score < val )
			worldSettings[selectedWorld].levelSettings[level].score = val;
	}
	
	public void SetLevelScore(int val)
	{
		// Unlike the overload above, this one does not clamp either index.
		if( worldSettings[selectedWorld].levelSettings[selectedLevel].score < val )
			worldSettings[selectedWorld].levelSettings[selectedLevel].score = val;
	}
	
	public void SetScoreClassic(int val)
	{
		if( worldSettings[selectedWorld].scoreClassic < val )
			worldSettings[selectedWorld].scoreClassic = val;
	}

	/// <summary>
	/// Stars only ever increase. When the world's capped stars reach 60 (20 levels × 3), "CK3_FP"
	/// plus the 1-based world number is reported. Example: world index 0 reports "CK3_FP1", and it
	/// reports again on every later call.
	/// </summary>
	public void SetLevelStars(int val)
	{
		if( worldSettings[selectedWorld].levelSettings[selectedLevel].stars < val )
			worldSettings[selectedWorld].levelSettings[selectedLevel].stars = val;
		
		// achievement
		WorldSettings world = worldSettings[selectedWorld];
		int starsTotal = 0;
		foreach (LevelSettings level in world.levelSettings)
			starsTotal += Mathf.Clamp(level.stars, 0, 3);
		if (starsTotal >= 3 * MAX_LEVELS)
			Achievements.instance.reportAchievement("CK3_FP" + (selectedWorld+1));
	}
	
	public int GetLevelScore(int level)
	{
		level = Mathf.Clamp(level, 0, 19);
		return worldSettings[selectedWorld].levelSettings[level].score;
	}
	
	public int GetLevelScore()
	{
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		return worldSettings[selectedWorld].levelSettings[selectedLevel].score;
	}
	
	public int GetScoreClassic()
	{
		selectedWorld = Mathf.Clamp(selectedWorld, 0, maxWorlds);
		return worldSettings[selectedWorld].scoreClassic;
	}
	
	public int GetPrevWorldScoreClassic(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		return worldSettings[world].GetPrevScoreClassic();
	}

	public void ResetPrevWorldScoreClassic(int world)
	{
		world = Mathf.Clamp(world, 0, maxWorlds);
		worldSettings[world].ResetPrevScoreClassic();
	}
	
	public void AddTwitterCans()
	{
		// The SecurePrefs flag allows the reward only once. The cansTotal setter saves the new
		// total.
		if (SecurePrefs.GetInt("TwitterSent", 0) == 0) {
			SecurePrefs.SetInt("TwitterSent", 1);

			cansTotal = cansTotal + twitterCans;
		}
	}
	
	public void RecalcStats()
	{
		// These locals shadow the public totals, which are set once the loop ends.
		int totalStars = 0;
		int totalScore = 0;
		for (int i = 0; i < maxWorlds; i++) {
			worldSettings[i].RecalcScore();
			worldSettings[i].RecalcStars();
			totalStars += worldSettings[i].GetStars();
			totalScore += worldSettings[i].GetScore();
		}

		this.totalStars = totalStars;
		this.totalScore = totalScore;
	}
	
	public void RecalcStars()
	{
		totalStars = 0;
		for (int i = 0; i < maxWorlds; i++) {
			worldSettings[i].RecalcStars();
			totalStars += worldSettings[i].GetStars();
		}
	}
	
	// -1 - if no unlocked worlds
	// index of the unlocked world in the worlds enum
	public int CheckWorldUnlocked()
	{
		// Every world not yet counted in unlockedWorld is checked. Example: unlockedWorld 2, 130
		// stars and worlds[2].unlockWorld 120 sets unlockedWorld to 3 and returns 3. The count
		// updates inside the loop, so several worlds can unlock in one call; the last one's i + 1
		// is returned.
		int result = -1;

		for (int i = 0; i < maxWorlds; i++) {
			if (unlockedWorld - 1 < i && 		// wasn't unlocked previously
				totalStars >= worlds[i].unlockWorld &&		// have enough stars
				worlds[i].enabled) {			// is a valid unlockable world
				result = unlockedWorld = i + 1;
			}
		}
		
		return result;
	}
	
	// -1 - if no unlocked worlds
	// index of the unlocked world in the worlds enum
	public int CheckEndlessUnlocked()
	{
		// Unlocks endless mode for each enabled world with at least 60 stars and returns the
		// 0-based index of the last one unlocked, or -1 if none. Speedy levels are counted on the
		// way and passed to Achievements.
		int result = -1;
		int totalEndless = 0;
		int totalSpeedy = 0;
		
		// iterate over all worlds
		for (int i = 0; i < maxWorlds; i++) {
			int worldStars = worldSettings[i].GetStars();
			if (!worldSettings[i].unlockedEndless &&		// wasn't unlocked previously
				worldStars >= 60 &&							// have enough stars
				worlds[i].enabled) {						// is a valid unlockable world
				worldSettings[i].unlockedEndless = true;
				// Test flight
				TestFlightUnity.PassCheckpoint( "Endless_unlocked_" + (i+1).ToString(), true );

				result = i;
			}
			if (worldSettings[i].unlockedEndless)
				totalEndless++;
			
			// speedy levels counting for achievements
			for (int idx = 0; idx < worldSettings[i].levelSettings.Length; idx++)
				if (worldSettings[i].levelSettings[idx].speedy)
					totalSpeedy++;
		}
		
		// reporting achievements about speedy levels
		Achievements.instance.SpeedyNo = totalSpeedy;
		
		return result;
	}
	
	public bool IsEndlessUnlocked()
	{
		return IsEndlessUnlocked(selectedWorld);
	}
	
	public bool IsEndlessUnlocked(int world)
	{
		// The menu's -1 selection reads as locked.
		if (world < 0)
			return false;
		
		return worldSettings[world].unlockedEndless;
	}
	
	public int GetUnlockedLevel()
	{
		if (selectedWorld < 0 || selectedWorld >= worldSettings.Length) {
			return 0;
		}

		// Values of 0 or below are raised to 1 and stored, so level 1 is always playable.
		if (worldSettings[selectedWorld].unlockedLevel <= 0) {
			worldSettings[selectedWorld].unlockedLevel = 1;
		}

		return worldSettings[selectedWorld].unlockedLevel;		
	}
	
	public int GetLevelsNum()
	{
		int ret = MAX_LEVELS;
		// Classic mode with custom levels enabled uses the world's own list length. From
		// commingSoonWorld onward the count is forced to 1. Example: selectedWorld 4 with
		// commingSoonWorld 4 gives 1.
		if (GameStatusSingleplayer.gameMode == GameMode.Classic && customClassicLevels && worlds[selectedWorld].classicLevels.Length > 0)
			ret = worlds[selectedWorld].classicLevels.Length;
		
		// Comming Soon has 1 level
		if (selectedWorld >= commingSoonWorld) {
			ret = 1;
		}
		
		return ret;
	}
	
	public string[] GetCustomClassicLevels()
	{
		return worlds[selectedWorld].classicLevels;
	}

	public string GetWorldName(int idx)
	{
		return worlds[Mathf.Clamp(idx, 0, worlds.Length)].sceneName;
	}

	public string GetFullNameID(int idx)
	{
		return worlds[Mathf.Clamp(idx, 0, worlds.Length)].fullNameID;
	}

	public string GetFullName(int idx)
	{
		string name = worlds[Mathf.Clamp(idx, 0, worlds.Length)].fullNameID;
		// A non-empty id is localized; an empty one is returned unchanged.
		if (name != string.Empty) {
			return LocalizationManager.singleton.GetText(name);
		}
		return name;
	}

	public string GetLevelNamePrefix(int idx)
	{
		return worlds[	Mathf.Clamp(idx, 0, worlds.Length)].levelName;
	}

	public float GetWorldEndlessTimeLimit()
	{
		return worlds[selectedWorld].endlessTimeLimit;
	}

	public int GetWorldIndex(string world_name)
	{
		// Returns 0 when no scene name matches, the same as a match on the first world.
		int index = 0;
		for (int i=0; i<worlds.Length; i++) {
			if (world_name.CompareTo(worlds[i].sceneName) == 0) {
				index = i;
				break;
			}
		}
		return index;
	}
	
	public string GetSelectedWorldName()
	{
		return worlds[selectedWorld].sceneName;
	}
	
	public MarketingAvatar GetMarketingAvatar(int world)
	{
		return marketingAvatars[Mathf.Clamp(world, 0, marketingAvatars.Length)];
	}
	
	public Texture2D GetMarketingAvatarTexture(int world)
	{
		int i = Mathf.Clamp(world, 0, marketingAvatars.Length);
		return (Texture2D) Resources.Load("Marketing/" + marketingAvatars[i].avatarPath);
	}
	
	public MarketingAvatar[] marketingAvatars;
	
	// Keys to listen for changes to
	private List<string> iCloudKeysChangedList;
    /// <summary>
    /// Set when cloud changes arrive during gameplay, so the merge runs later instead of mid-game.
    /// </summary>
    public bool iCloudKeysChanged = false;
	
	public void ResetICloud ()
	{
		// Resets only the in-memory unlock fields directly, without the setters, so nothing is
		// saved again.
		iapUnlockAll_local = false;
		// Local
		PlayerPrefsWrapper.DeleteKeySecure("iap_UnlockAll");
		// ICloud
		PlayerPrefsWrapper.DeleteKeySecureCloud("iap_UnlockAll");

		// Reset world / iCloud
		unlockedWorld_local = 1;
		PlayerPrefsWrapper.DeleteKeySecure("unlockedWorld");
		PlayerPrefsWrapper.DeleteKeySecureCloud("unlockedWorld");

		for (int wIdx=0; wIdx<maxWorlds; wIdx++) {
			int worldNum = wIdx + 1;

			// stats
			PlayerPrefsWrapper.DeleteKeySecure("unlockedLevel" + worldNum);
			PlayerPrefsWrapper.DeleteKeySecureCloud("unlockedLevel" + worldNum);

			PlayerPrefsWrapper.DeleteKeySecure("unlockedEndless" + worldNum);
			PlayerPrefsWrapper.DeleteKeySecureCloud("unlockedEndless" + worldNum);

			PlayerPrefsWrapper.DeleteKeySecure("lvlCSc" + worldNum);	// classic
			PlayerPrefsWrapper.DeleteKeySecureCloud("lvlCSc" + worldNum);	// classic

			// delete the records manually
			for (int level_num=0; level_num<MAX_LEVELS; level_num++) {
				// Two-digit world and 1-based level. Example: world 2, level index 4 gives "0205",
				// so the key is "lvlSc0205".
				string dIndex = string.Format("{0:00}{1:00}", worldNum, level_num+1);
				
				PlayerPrefsWrapper.DeleteKeySecure("lvlSc" + dIndex);
				PlayerPrefsWrapper.DeleteKeySecureCloud("lvlSc" + dIndex);
				
				PlayerPrefsWrapper.DeleteKeySecure("lvlSt" + dIndex);
				PlayerPrefsWrapper.DeleteKeySecureCloud("lvlSt" + dIndex);
				
				PlayerPrefsWrapper.DeleteKeySecure("speedy" + dIndex);
				PlayerPrefsWrapper.DeleteKeySecureCloud("speedy" + dIndex);
			}
			worldSettings[wIdx].Reset();
		}
	}
	
	[ContextMenu("ResetSave")]
	public void ResetSave()
	{
		// Ensures worldSettings exists before the loop below resets it.
		Load();
				
		iapUnlockAll = false;
		ballsLevel = 0; //max 3
		statsBallsThrown = 0;
		statsCansKnocked = 0;
		unlockedWorld = 1;
		selectedLevel = 0;
		selectedWorld = 0;
		// These settings are read before DeleteAll and written back afterwards, so they survive
		// the reset.
		int lastLanguage = PlayerPrefsWrapper.GetIntSecure("SelectedLanguage", 0);
		int enableSound = PlayerPrefs.GetInt("EnableSound", 1);
		int enableMusic = PlayerPrefs.GetInt("EnableMusic", 1);
		int newsIndex  = PlayerPrefs.GetInt("NewsVersion", 0);
		int enableNotifications = PlayerPrefsWrapper.GetIntSecure("NotificationsEnabled", 0);
		
		PlayerPrefs.DeleteAll();

		PlayerPrefs.SetInt("UnlockWorld", 0);
		MenuManager.finishedWorld = -1;
		
		for (int worldIdx=0; worldIdx<maxWorlds; worldIdx++) {
			worldSettings[worldIdx].Reset();
		}

		unlockedWorld_local = 1;
		
		PlayerPrefsWrapper.SetIntSecure("SelectedLanguage", lastLanguage);
		PlayerPrefsWrapper.SetIntSecure("NotificationsEnabled", enableNotifications);
		PlayerPrefs.SetInt("EnableSound", enableSound);
		PlayerPrefs.SetInt("EnableiCloud", 0);
		PlayerPrefs.SetInt("EnableMusic", enableMusic);
		PlayerPrefs.SetInt("NewsVersion", newsIndex);
		Save(0);
		P31Prefs.synchronize();
		// Reads the cleared prefs again, so cached counters such as cansTotal drop to their
		// defaults.
		Load();
		RecalcStats();
		// Cloud sync is off from here on, as stored above.
		useICloud = false;
	}
	
	public void UnlockLevel()
	{
		// selectedLevel is 0-based and unlockedLevel counts levels, so finishing index 3 (level 4)
		// unlocks up to 5. The value is never lowered.
		int next_level = selectedLevel + 2;
		if( worldSettings[selectedWorld].unlockedLevel < next_level )
			worldSettings[selectedWorld].unlockedLevel = next_level;
	}

	public void UnlockAll()
	{
		// At 100, CheckWorldUnlocked finds no world left to unlock.
		unlockedWorld = 100;
		iapUnlockAll = true;
	}
	
	public void DebugUnlockEndless()
	{
		foreach (WorldSettings ws in worldSettings)
			ws.unlockedEndless = true;
	}

	[ContextMenu("59 stars")]
	public void Debug59Stars()
	{
		Debug59Stars(selectedWorld);
	}

	public void Debug59Stars(int world)
	{
		// Levels 1–19 get 3 stars and level 0 gets 2, a total of 59: one short of the 60 checked
		// by SetLevelStars and CheckEndlessUnlocked.
		LevelSettings[] ls = worldSettings[world].levelSettings;	
		for (int i=1; i<=19; i++) {
			ls[i].stars = 3;
			ls[i].score = 2000;
		}

		ls[0].stars = 2;
		RecalcStats();
	}

	public void DebugSpeedy(int world)
	{
		print("DebugSpeedy: " + world);
		LevelSettings[] ls = worldSettings[world].levelSettings;	
		for (int i=0; i<MAX_LEVELS; i++) {
			ls[i].speedy = true;
			ls[i].prevSpeedy = false;
		}
		worldSettings[world].levelSettings = ls;
	}

	public void DebugClassicScore(int world)
	{
		worldSettings[world].scoreClassic = 200;
		RecalcStats();
	}
	
	public void DebugFinishWorld(int world)
	{
		int bestScoreClassic = 9999;
		int prev_level = world - 1;

		// Opens all 20 levels, raises each level score to at least 9999, then reports scores
		// through Save.
		if (worldSettings[world].unlockedLevel < MAX_LEVELS) {
			worldSettings[world].unlockedLevel = MAX_LEVELS;
		}
		
		for (int j=0; j < MAX_LEVELS; j++) {
			
			if (worldSettings[world].levelSettings[j].score < bestScoreClassic) {
				worldSettings[world].levelSettings[j].score = bestScoreClassic;
			}
		}
		
		Save(0);
	}
	
	void Load()
	{
		// Stored counters below zero are read as 0.
		cansTotal_local = Mathf.Max(SecurePrefs.GetInt("cansTotal", 0), 0);
		ballsLevel_local = Mathf.Max(SecurePrefs.GetInt("ballsLevel", 0), 0);
		statsBallsThrown_local = Mathf.Max(SecurePrefs.GetInt("statsBallsThrown", 0), 0);
		statsCansKnocked_local = Mathf.Max(SecurePrefs.GetInt("statsCansKnocked", 0), 0);
		RefreshICloud_Global();
		
		// Builds worldSettings only when it does not exist yet; each entry is initialised with its
		// 1-based world number.
		if (worldSettings == null) {
			worldSettings = new WorldSettings[maxWorlds];
			for (int i=0; i < maxWorlds; i++) {
				worldSettings[i] = new WorldSettings();
				worldSettings[i].Init(i+1);
			}
		}
	}
	
	public void RefreshICloud()
	{
		RefreshICloud_Global();

		for (int i = 0; i < maxWorlds; i++) {
			worldSettings[i].Reload();
		}
	}
	
	private void RefreshICloud_Global()
	{
		// Merges by keeping the further progress. An unlock-all on either side wins. For the world
		// count the higher value is copied to the other side: example, local 2 and cloud 3 makes
		// local 3, and a missing cloud value (0) gets the local one.
		unlockedWorld_local = PlayerPrefsWrapper.GetIntSecure("unlockedWorld", 1);

		iapUnlockAll_local = PlayerPrefsWrapper.GetIntSecure("iap_UnlockAll", 0) > 0;
		
		if (useICloud) {
			bool bUnlockAll = PlayerPrefsWrapper.GetIntSecureCloud("iap_UnlockAll", 0) > 0;
			if (bUnlockAll && !iapUnlockAll_local) {
				iapUnlockAll_local = true;
				PlayerPrefsWrapper.SetIntSecure("iap_UnlockAll", 1);
			} else if (!bUnlockAll && iapUnlockAll_local) {
				PlayerPrefsWrapper.SetIntSecureCloud("iap_UnlockAll", 1);
			}
		}
		
		if (useICloud) {
			int cloudWorldValue = PlayerPrefsWrapper.GetIntSecureCloud("unlockedWorld", 0);
			if (cloudWorldValue > unlockedWorld_local) {
				unlockedWorld_local = cloudWorldValue;
				PlayerPrefsWrapper.SetIntSecure("unlockedWorld", unlockedWorld_local);

			} else if (cloudWorldValue < unlockedWorld_local) {
				PlayerPrefsWrapper.SetIntSecureCloud("unlockedWorld", unlockedWorld_local);
			}
		}
	}
	
	public void Save(int score_world)
	{
		// Does nothing for an out-of-range selection, such as the menu's -1.
		if (selectedWorld >= 0 && selectedWorld < maxWorlds) {
			
			string leaderboard_id = GameStatusSingleplayer.GetBoardName(selectedWorld + 1);

			// calc scores for all worlds, coins, achievements
			int scoreOverall = 0;
			for (int i=0; i<worldSettings.Length; i++) {
				worldSettings[i].RecalcScore();
				scoreOverall += worldSettings[i].GetScore();
			}

			statsCansKnocked = Achievements.instance.CansKnocked;

			// Report scores to GC
			if (GameCenterWrapper.instance) {
				GameCenterWrapper.instance.reportScore(statsCansKnocked, "CK3_CansKnocked");
				// The cans board is always reported. Normal mode adds the overall score; Classic
				// mode reports score_world to the selected world's board when it is above 0.
				if (GameStatusSingleplayer.gameMode == GameMode.Normal) {
					GameCenterWrapper.instance.reportScore(scoreOverall, "CK3_ScoreGlobal");
				} else if (GameStatusSingleplayer.gameMode == GameMode.Classic && score_world > 0) {
					GameCenterWrapper.instance.reportScore(score_world, leaderboard_id);
				}
			}
		}
	}

	
	public void EnableSound(bool on)
	{
		int savedValue = (on) ? 1 : 0;
		// Changes only the live volume; the stored switch is not written.
		AudioListener.volume = masterVolume = savedValue;

		// Checkpoints
		if ( on ) {
			TestFlightUnity.PassCheckpoint( "audio_on", true );
		} else {
			TestFlightUnity.PassCheckpoint( "audio_off", true );
		}
	}
	
	public void EnableMusic(bool on)
	{
		int savedValue = (on) ? 1 : 0;
		musicVolume = savedValue;
		if (MenuManager.instance) {
			if (on) {
				MenuManager.instance.PlayMusic();
			} else {
				MenuManager.instance.PauseMusic();
			}
		}

		// Checkpoints
		if ( on ) {
			TestFlightUnity.PassCheckpoint( "music_on", true );
		} else {
			TestFlightUnity.PassCheckpoint( "music_off", true );
		}
	}

	public void EnableICloud(bool on)
	{
		int savedValue = (on) ? 1 : 0;
		useICloud = on;

		// Checkpoints
		if ( on ) {
			TestFlightUnity.PassCheckpoint( "icloud_on", true );
		} else {
			TestFlightUnity.PassCheckpoint( "icloud_off", true );
		}

		// Turning sync on pulls and merges cloud values immediately. Turning it off only stops
		// later merges.
		if (on) {
			// load cloud data
			RefreshICloud();
			
			P31Prefs.synchronize();
			RecalcStats();
		}
	}
	
	/*
	raised by notifications coming from Apple
	*/
	private void EvKeyValueStoreDidChange( ArrayList keys )
	{
		// Change notices are ignored while sync is off. During gameplay they are queued until
		// MergeICloudData runs.
		if( useICloud ) {
			Debug.Log( "keyValueStoreDidChangeEvent.  changed keys: " );
			foreach( string key in keys ) {
				iCloudKeysChangedList.Add(key);
			}
			if (MenuManager.isGame) {
				iCloudKeysChanged = true;
			} else {
				MergeICloudData();
			}
		}
	}
	
	public void MergeICloudData()
	{
		iCloudKeysChanged = false;
		foreach (string key in iCloudKeysChangedList) {
			// Queued keys are encrypted and decrypted here before matching. "lvlS" covers both the
			// lvlSc and lvlSt keys.
			string s_key = SecurePrefs.Decrypt(key);
			if (s_key.Contains("lvlS")	// lvlSc, lvlSt 
				|| s_key.Contains("speedy") // speedy
				|| s_key.Contains("unlockedEndless") // unlockedEndless
				|| s_key.Contains("lvlCSc") // classic
				|| s_key.Contains("unlockedLevel") // cloud
				|| s_key.Contains("unlockedWorld"))	// unlockedWorld
			{
				int cloud_value = PlayerPrefsWrapper.GetIntSecureCloud(s_key, 0);
				int local_value = PlayerPrefsWrapper.GetIntSecure(s_key, 0);
				if (useICloud) {
					// The higher value is copied to the other side. Example: "lvlSt0103" with
					// cloud 3 and local 2 sets local to 3.
					if (cloud_value > local_value) {
						// icloud value is more advanced, doing local update
						PlayerPrefsWrapper.SetIntSecure(s_key, cloud_value);
					} else if (cloud_value < local_value) {
						// local value is more advanced, doing cloud upgrade
						PlayerPrefsWrapper.SetIntSecureCloud(s_key, local_value);
					}
				}
			} else {
				// Generic data, not synchable
			}
		}
		// Clearing after the loop keeps each key from being processed twice. The reload then
		// applies the merged values in memory.
		iCloudKeysChangedList.Clear();

		RefreshICloud();
		RecalcStats();

		P31Prefs.synchronize();
	}
	
	private void EvFacebookMessageSent()
	{
		// Both messages share the single "TwitterSent" flag, so only one of them can ever add the
		// reward.
		AddTwitterCans();
	}
	
	private void EvTwitterMessageSent()
	{
		AddTwitterCans();
	}
}
