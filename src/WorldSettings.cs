/*
 * Keeps a world's saved progress: each of its 20 levels has a score, a star count and a speedy
 * flag, and the world has an unlocked level, an endless unlock and a classic score. Each setter
 * writes its value to PlayerPrefsWrapper's secure device store, and also to the cloud store when
 * GameSettings.useICloud is on. Loading reads both copies, keeps the larger number or any true
 * flag, and writes it back to the side that was behind. The prev fields hold earlier values beside
 * the current ones, and the world totals are cached, so Init must come first and RecalcScore or
 * RecalcStars must run before their getters return fresh totals.
 */
using UnityEngine;

/// <summary>
/// One level's saved results; LoadScore must run first because it sets the level name that ends
/// every store key.
/// </summary>
public class LevelSettings
{
	/// <summary>
	/// Null until LoadScore runs; string concatenation then gives the bare prefixes, so a setter
	/// called earlier writes a key such as "lvlSc" with no level suffix.
	/// </summary>
	private string name;
	#region Score local-cloud management
	private int score_local;
	private int stars_local;
	private bool speedy_local;

	/// <summary>
	/// The setter stores any value it is given, lower or not, on the device and, with iCloud on, in
	/// the cloud; keeping a best score is left to the caller.
	/// </summary>
	public int score {
		get {
			return score_local;
		}
		set {
			score_local = value;
			PlayerPrefsWrapper.SetIntSecure("lvlSc" + name, value);
			if(GameSettings.useICloud) {
				PlayerPrefsWrapper.SetIntSecureCloud("lvlSc" + name, value);
			}
		}
	}
	
	public int stars {
		get {
			return stars_local;
		}
		set {
			stars_local = value;
			PlayerPrefsWrapper.SetIntSecure("lvlSt" + name, value);
			if(GameSettings.useICloud) {
				PlayerPrefsWrapper.SetIntSecureCloud("lvlSt" + name, value);
			}
		}
	}
	
	public bool speedy {
		get {
			return speedy_local;
		}
		set {
			speedy_local = value;
			PlayerPrefsWrapper.SetIntSecure("speedy" + name, value ? 1 : 0);
			if(GameSettings.useICloud) {
				PlayerPrefsWrapper.SetIntSecureCloud("speedy" + name, value ? 1 : 0);
			}
		}
	}

	/// <summary>
	/// The device copies are set to zero here, and the cloud copies too when iCloud is in use.
	/// </summary>
	public void Reset()
	{
		PlayerPrefsWrapper.SetIntSecure("lvlSc" + name, 0);
		PlayerPrefsWrapper.SetIntSecure("lvlSt" + name, 0);
		PlayerPrefsWrapper.SetIntSecure("speedy" + name, 0);
		if(GameSettings.useICloud) {
			PlayerPrefsWrapper.SetIntSecureCloud("lvlSc" + name, 0);
			PlayerPrefsWrapper.SetIntSecureCloud("lvlSt" + name, 0);
			PlayerPrefsWrapper.SetIntSecureCloud("speedy" + name, 0);
		}
		
		// The fields are zeroed directly rather than through the setters, since the stores were
		// written just above; the prev values are zeroed to match.
		prevScore = score_local = 0;
		prevStars = stars_local = 0;
		prevSpeedy = speedy_local = false;
	}

	#endregion
	
	public int prevStars;
	public int prevScore;
	public bool prevSpeedy;

	public void LoadScore(string level_name)
	{
		name = level_name;

		score_local = PlayerPrefsWrapper.GetIntSecure("lvlSc" + name, 0);
		stars_local = PlayerPrefsWrapper.GetIntSecure("lvlSt" + name, 0);
		speedy_local = (PlayerPrefsWrapper.GetIntSecure("speedy" + name, 0) != 0);
		
		if(GameSettings.useICloud) {
			int cloudScore = PlayerPrefsWrapper.GetIntSecureCloud("lvlSc" + name, 0);
			int cloudStars = PlayerPrefsWrapper.GetIntSecureCloud("lvlSt" + name, 0);
			bool cloudSpeedy = (PlayerPrefsWrapper.GetIntSecureCloud("speedy" + name, 0) != 0) ? true : false;
			
			// Scores settle to the larger copy: with 1200 on the device and 1500 in the cloud,
			// score becomes 1500 and the device is rewritten; equal copies write nothing.
			if(cloudScore > score_local) {																//If cloud saved score is greater than device saved
				score_local = cloudScore;																//Update score with greater
				PlayerPrefsWrapper.SetIntSecure("lvlSc" + name, score_local);
			}
			else if(cloudScore < score_local) {														//If device saved score is greater than cloud saved
				PlayerPrefsWrapper.SetIntSecureCloud("lvlSc" + name, score_local);				//Update cloud with greater
			}
			
			if(cloudStars > stars_local) {
				stars_local = cloudStars;
				PlayerPrefsWrapper.SetIntSecure("lvlSt" + name, stars_local);
			}
			else if(cloudStars < stars_local) {
				PlayerPrefsWrapper.SetIntSecureCloud("lvlSt" + name, stars_local);
			}
			
			// The flag settles as a logical OR: true on either side becomes true on both, and the
			// merge never clears a true value.
			if((cloudSpeedy == true) && (speedy_local == false)) {
				speedy_local = true;
				PlayerPrefsWrapper.SetIntSecure("speedy" + name, 1);
			}
			else if((cloudSpeedy == false) && (speedy_local == true)) {
				PlayerPrefsWrapper.SetIntSecureCloud("speedy" + name, 1);
			}
		}
		
		// Taken after the merge, so right after loading each prev value equals its current value.
		prevStars = stars;
		prevScore = score;
		prevSpeedy = speedy;
	}
}

public class WorldSettings
{
	/// <summary>
	/// Appended without padding to the world-level keys, e.g. "unlockedLevel3", unlike the
	/// two-digit level names.
	/// </summary>
	private int worldNum;

	#region Score local-cloud management
	private int unlockedLevel_local;
	private bool unlockedEndless_local;
	private int scoreClassic_local;

	public int scoreClassic {
		get {
			return scoreClassic_local;
		}
		set {
			scoreClassic_local = value;
			PlayerPrefsWrapper.SetIntSecure("lvlCSc" + worldNum.ToString(), value);
			if(GameSettings.useICloud) {
				PlayerPrefsWrapper.SetIntSecureCloud("lvlCSc" + worldNum.ToString(), value);
			}
		}
	}

	public int unlockedLevel {
		get {
			return unlockedLevel_local;
		}
		set {
			unlockedLevel_local = value;
			PlayerPrefsWrapper.SetIntSecure("unlockedLevel" + worldNum.ToString(), value);
			if(GameSettings.useICloud){
				PlayerPrefsWrapper.SetIntSecureCloud("unlockedLevel" + worldNum.ToString(), value);
			}
		}
	}	
	
	public bool unlockedEndless {
		get {
			return this.unlockedEndless_local;
		}
		set {
			this.unlockedEndless_local = value;
			PlayerPrefsWrapper.SetIntSecure("unlockedEndless" + worldNum.ToString(), value ? 1 : 0);
			if(GameSettings.useICloud) {
				PlayerPrefsWrapper.SetIntSecureCloud("unlockedEndless" + worldNum.ToString(), value ? 1 : 0);
			}
		}
	}
	#endregion
	
	private int prevStars;
	private int prevScore;
	private int prevScoreClassic;

	/// <summary>
	/// Always 20 entries, made by Init; every loop in this class assumes that count.
	/// </summary>
	public LevelSettings[] levelSettings;

	private int score;
	private int stars;

	public void Init(int world_num)
	{
		worldNum = world_num;
		
		levelSettings = new LevelSettings[20];
		for(int i = 0; i < 20; ++i) {
			levelSettings[i] = new LevelSettings();
		}
		
		Reload();
	}

	public void Reload()
	{
		for(int i = 0; i < 20; ++i) {
			// Each level name is a two-digit world number followed by a two-digit level number:
			// world 3 with i = 6 gives "0307", so its score key is "lvlSc0307".
			string level_name = string.Format("{0:00}{1:00}", worldNum, i+1);
			levelSettings[i].LoadScore(level_name);
			
			#region Score local-cloud management
			// Missing values default to unlocked level 1, endless locked and classic score 0, the
			// same defaults the cloud reads below use.
			unlockedLevel_local = PlayerPrefsWrapper.GetIntSecure("unlockedLevel" + worldNum.ToString(), 1);
			unlockedEndless_local = (PlayerPrefsWrapper.GetIntSecure("unlockedEndless" + worldNum.ToString(), 0) != 0);
			scoreClassic_local = PlayerPrefsWrapper.GetIntSecure("lvlCSc" + worldNum.ToString(), 0);
			
			if(GameSettings.useICloud) {
				int cloudUnlockedLevel = PlayerPrefsWrapper.GetIntSecureCloud("unlockedLevel" + worldNum.ToString(), 1);
				bool cloudUnlockedEndless = (PlayerPrefsWrapper.GetIntSecureCloud("unlockedEndless" + worldNum.ToString(), 0) != 0);
				int cloudScoreClassic = PlayerPrefsWrapper.GetIntSecureCloud("lvlCSc" + worldNum.ToString(), 0);
				if(cloudUnlockedLevel > unlockedLevel_local) {																	//If cloud saved level is greater than device saved
					unlockedLevel_local = cloudUnlockedLevel;																	//Update level with greater
					PlayerPrefsWrapper.SetIntSecure("unlockedLevel" + worldNum.ToString(), unlockedLevel_local);
				}
				else if(cloudUnlockedLevel < unlockedLevel_local) {															//If device saved level is greater than cloud saved
					PlayerPrefsWrapper.SetIntSecureCloud("unlockedLevel" + worldNum.ToString(), unlockedLevel_local);	//Update cloud with greater
				}
				
				if((cloudUnlockedEndless == true) && (unlockedEndless_local == false)) {
					unlockedEndless_local = true;
					PlayerPrefsWrapper.SetIntSecure("unlockedEndless" + worldNum.ToString(), 1);
				}
				else if((cloudUnlockedEndless == false) && (unlockedEndless_local == true)) {
					PlayerPrefsWrapper.SetIntSecureCloud("unlockedEndless" + worldNum.ToString(), 1);
				}
				
				if(cloudScoreClassic > scoreClassic_local) {																	//If cloud saved score is greater than device saved
					scoreClassic_local = cloudScoreClassic;																	//Update score with greater
					PlayerPrefsWrapper.SetIntSecure("lvlCSc" + worldNum.ToString(), scoreClassic_local);
				}
				else if(cloudScoreClassic < scoreClassic_local) {															//If device saved score is greater than cloud saved
					PlayerPrefsWrapper.SetIntSecureCloud("lvlCSc" + worldNum.ToString(), scoreClassic_local);	//Update cloud with greater
				}
			}
			
			#endregion
			
			// score and stars are the cached totals, which Reload does not recompute, so these
			// copy whatever the last Recalc call left (0 after Init).
			prevScoreClassic = scoreClassic;
			prevScore = score;
			prevStars = stars;
		}
	}
	
	/// <summary>
	/// Sums the current and prev scores of all 20 levels and caches both sums, replacing the world
	/// prevScore with the sum of the levels.
	/// </summary>
	public void RecalcScore()
	{
		int _score = 0;
		int _prevScore = 0;
		foreach(LevelSettings item in levelSettings) {
			_score += item.score;
			_prevScore += item.prevScore;
		}
		
		prevScore = _prevScore;
		score = _score;
	}
	
	public void RecalcStars()
	{
		int _stars = 0;
		int _prevStars = 0;
		foreach(LevelSettings item in levelSettings) {
			// Each level counts 0 to 3 stars, so a stored 5 adds 3 and a negative value adds 0; a
			// world totals at most 60.
			_stars += Mathf.Clamp(item.stars, 0, 3);
			_prevStars += Mathf.Clamp(item.prevStars, 0, 3);
		}
		
		stars = _stars;
		prevStars = _prevStars;
	}

	public int GetScore() {
		return score;
	}
	
	public int GetScoreClassic() {
		return scoreClassic;
	}
	
	public int GetStars() {
		return stars;
	}
	
	public int GetPrevScore() {
		return prevScore;
	}
	
	public int GetPrevScoreClassic() {
		return prevScoreClassic;
	}
	
	public int GetPrevStars() {
		return prevStars;
	}

	/// <summary>
	/// scoreClassic, unlockedLevel and unlockedEndless go through their setters and so reach
	/// storage; score and stars are plain cached fields. Each level then clears its own stores.
	/// </summary>
	public void Reset()
	{
		score = prevScore = 0;
		scoreClassic = prevScoreClassic = 0;
		stars = prevStars = 0;
		unlockedLevel = 1;
		unlockedEndless = false;
		
		for(int i = 0; i < 20; ++i) {
			levelSettings[i].Reset();
		}
	}
	
	/// <summary>
	/// Makes the current scores the new baseline; the world prevScore copies the cached total, so
	/// run RecalcScore first if level scores have changed.
	/// </summary>
	public void ResetPrevScore()
	{
		prevScore = score;
		for(int i = 0; i < 20; ++i) {
			levelSettings[i].prevScore = levelSettings[i].score;
		}
	}

	public void ResetPrevScoreClassic()
	{
		prevScoreClassic = scoreClassic;
	}
	
	public void ResetPrevStars()
	{
		prevStars = stars;
		for(int i = 0; i < 20; ++i) {
			levelSettings[i].prevStars = levelSettings[i].stars;
		}
	}
	
	public void ResetPrevSpeedy()
	{
		for(int i = 0; i < 20; ++i) {
			levelSettings[i].prevSpeedy = levelSettings[i].speedy;
		}
	}
}
