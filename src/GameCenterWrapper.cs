/*
 * Wraps the Game Center plugin for a single long-lived component. Every call to the plugin first
 * checks that Game Center is available and the player is signed in. Friends, leaderboard scores
 * and completed achievements are cached in memory and saved as XML strings in PlayerPrefs through
 * GetObject and SetObject. Awake restores the cached state, and OnEnable subscribes to
 * GameCenterManager events whose handlers fill the caches. A successful sign-in resets the caches
 * if the player changed, then requests fresh data. The scoresLoaded handler stores each board's
 * scores and raises EventUpdateScoreToBeat; challengeFriends and GetHiscoreToBeat read those
 * stored scores.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System;

public class GameCenterWrapper : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake to the component that woke most recently.
	/// </summary>
	public static GameCenterWrapper instance;

	/// <summary>
	/// Raised by scoresLoaded with the board (category) name, after that board's new scores are
	/// stored.
	/// </summary>
	public static event Action<string> EventUpdateScoreToBeat;

	/// <summary>
	/// Friends matched by id. Entries are added by the player-data and profile-photo callbacks and
	/// saved under "GC_Friends".
	/// </summary>
	private List<GCFriend> cachedFriends;
	
	/// <summary>
	/// The "HScores_" key that was last loaded or saved. LoadHiscores skips the read when the
	/// selected board's key equals it.
	/// </summary>
	private string loadedHiscoresName = null;
	/// <summary>
	/// Id of the last signed-in player, stored securely under "GC_PlayerID". playerAuthenticated
	/// compares the current id against it to detect a change of user.
	/// </summary>
	private string playerID;
	/// <summary>
	/// Maps board name to its score array in the order the plugin delivered it. SetupHighscores
	/// creates twelve keys: 2 global boards plus 5 worlds × 2 modes.
	/// </summary>
	private Dictionary<string, HighScore[]> highScores;
	/// <summary>
	/// Ids already known to be complete, saved under "AchievementsCompleted". reportAchievement
	/// skips any id in this list.
	/// </summary>
	private List<string> achievementsCompleted;
	/// <summary>
	/// Major version plus minor × 0.1, for example "6.1" gives 6.1. It stays 3 when the first part
	/// cannot be parsed.
	/// </summary>
	private float systemVersion;
	/// <summary>
	/// Cleared on every sign-in so the completion banners are turned on once per session, in
	/// achievementsLoaded.
	/// </summary>
	private bool bannersEnabled = false;

	void Awake()
	{
		bannersEnabled = false;
		instance = this;
		DontDestroyOnLoad(this);
		
		// Reads an empty string when nothing was stored, so the first sign-in is treated as a
		// change of user.
		playerID = PlayerPrefsWrapper.GetStringSecure("GC_PlayerID", string.Empty);		
		achievementsCompleted = new List<string>();
		cachedFriends = new List<GCFriend>();
		
		// Must run before LoadHiscores, which writes into the dictionary this creates.
		SetupHighscores();
		
		// Replaces the list created above when a list was saved under "GC_Friends".
		cachedFriends = GetObject("GC_Friends", typeof(List<GCFriend>)) as List<GCFriend> ?? cachedFriends;
		
		// Fills the selected board in the dictionary built by SetupHighscores when its scores were
		// saved.
		LoadHiscores();
		
		string[] versions = iPhoneSettings.systemVersion.Split(new char[]{'.'});
		systemVersion = 3;
		// If the minor part fails to parse, the major value assigned just before it is kept.
		try {
			if(versions.Length > 1) {
				systemVersion = int.Parse(versions[0]);
				systemVersion += (int.Parse(versions[1])*0.1f);
			}
			else if(versions.Length > 0) {
				systemVersion = int.Parse(versions[0]);
			}
		}
		catch {
			// do nothing!
		}
		
		// Replaces the empty list created above with the saved list, when one exists.
		LoadAchievements();
	}
	
	void OnEnable()
	{
		GameCenterManager.playerAuthenticated += playerAuthenticated;
		GameCenterManager.profilePhotoLoaded += profilePhotoLoaded;
		GameCenterManager.profilePhotoFailed += profilePhotoFailed;
		GameCenterManager.loadPlayerDataFailed += loadPlayerDataFailed;
		GameCenterManager.playerDataLoaded += playerDataLoaded;
		GameCenterManager.retrieveScoresFailed += retrieveScoresFailed;
		GameCenterManager.scoresLoaded += scoresLoaded;
		GameCenterManager.loadAchievementsFailed += loadAchievementsFailed;
		GameCenterManager.achievementsLoaded += achievementsLoaded;
		
		// Asks for friends only when someone is already signed in. Otherwise the request happens
		// later through playerAuthenticated and RefreshScores.
		retrieveFriends();
	}
	
	
	void OnDisable()
	{
		// Remove all event handlers
		GameCenterManager.playerAuthenticated -= playerAuthenticated;
		// Each removal mirrors a subscription in OnEnable, so disabling and re-enabling never
		// registers a handler twice.
		GameCenterManager.profilePhotoLoaded -= profilePhotoLoaded;
		GameCenterManager.profilePhotoFailed -= profilePhotoFailed;
		GameCenterManager.loadPlayerDataFailed -= loadPlayerDataFailed;
		GameCenterManager.playerDataLoaded -= playerDataLoaded;
		GameCenterManager.retrieveScoresFailed -= retrieveScoresFailed;
		GameCenterManager.scoresLoaded -= scoresLoaded;
		GameCenterManager.loadAchievementsFailed -= loadAchievementsFailed;
		GameCenterManager.achievementsLoaded -= achievementsLoaded;
	}
	
	public bool isAvailableAndAuthenticated()
	{
		return (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated());
	}
	
	public bool isGCChallengeAvailable()
	{
		// Score challenges need OS version 6.0 or later, compared against the value parsed in
		// Awake.
		return (isAvailableAndAuthenticated() && systemVersion >= 6f);
	}

	/// <summary>
	/// Shows the localized no-network alert and returns false when offline; otherwise returns true
	/// with no alert.
	/// </summary>
	public bool checkInternetConnection()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			EtceteraBinding.showAlertWithTitleMessageAndButton(LocalizationManager.singleton.GetText("ID_SYS_001"), LocalizationManager.singleton.GetText("ID_SYS_002"), LocalizationManager.singleton.GetText("ID_SYS_003"));
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Has three outcomes: true when online and signed in; a no-network alert when offline; a
	/// sign-in alert (ID_SYS_028/029) when online but not signed in. Returns false without any
	/// alert when instance is null.
	/// </summary>
	public bool checkGCLogged()
	{
		bool result = false;
	
		if(instance != null) {
			if(Application.internetReachability != NetworkReachability.NotReachable
			   && instance.isAvailableAndAuthenticated()) {
				result = true;
			}
			else if(Application.internetReachability == NetworkReachability.NotReachable) {
				EtceteraBinding.showAlertWithTitleMessageAndButton(LocalizationManager.singleton.GetText("ID_SYS_001"), LocalizationManager.singleton.GetText("ID_SYS_002"), LocalizationManager.singleton.GetText("ID_SYS_003"));
			}
			else {
				string title = LocalizationManager.singleton.GetText("ID_SYS_028");
				string message = LocalizationManager.singleton.GetText("ID_SYS_029");
				string button = LocalizationManager.singleton.GetText("ID_SYS_017");
				EtceteraBinding.showAlertWithTitleMessageAndButton(title, message, button);
			}
		}
		
		return result;
	}

	public void reportScore(int score, string boardName)
	{
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			GameCenterBinding.reportScore(score, boardName);
		}
	}
	
	private bool IsAchievementCompleted(string name) {
		return achievementsCompleted.Contains(name);
	}
	
	/// <summary>
	/// The id is recorded locally only after a full report while signed in. A call made while
	/// signed out records nothing, so a later call reports it again.
	/// </summary>
	public void reportAchievement(string name)
	{
		if(IsAchievementCompleted(name)) {
			return;
		}
		
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			reportAchievement(name, 100);		//Complete
			
			achievementsCompleted.Add(name);
			SetObject("AchievementsCompleted", achievementsCompleted);
		}
	}
	
	/// <summary>
	/// Reports progress without recording the id locally. Only the one-argument overload marks it
	/// complete.
	/// </summary>
	public void reportAchievement(string name, float percent)
	{
		if(IsAchievementCompleted(name)) {
			return;
		}
		
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			GameCenterBinding.reportAchievement(name, percent);
		}
	}

	public void showLeaderboards(string leaderboard_id)
	{
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.AllTime, leaderboard_id);
		}
	}
	
	public void showAchievements()
	{
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			GameCenterBinding.showAchievements();
		}
	}
	
	/// <summary>
	/// True when score is 0 or a challenge at least as high was already sent on this board.
	/// Example: last sent 500, score 400 gives true; score 600 gives false.
	/// </summary>
	public bool isChallengeSent(int score, string boardName)
	{
		int last_score = PlayerPrefs.GetInt("Challenge_" + boardName, 0);
		return (score == 0  || last_score >= score);
	}
	
	/// <summary>
	/// Builds the challenge list from cached friends. A friend whose entry on this board is at or
	/// above score is skipped; friends missing from the board are included. Example: score 1000
	/// with friend A at 1200, B at 800 and C absent challenges B and C.
	/// </summary>
	public void challengeFriends(int score, int context, string boardName, string message)
	{
		// Unknown board names are logged and ignored, so only the twelve keys from SetupHighscores
		// can be challenged.
		if(!highScores.ContainsKey(boardName))
		{
			Debug.LogWarning(string.Format("challengeFriends() boardName {0} not found!", boardName));
			return;
		}
		
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			List<string> players = new List<string>();
			HighScore[] highscore = highScores[boardName];
			foreach(GCFriend friend in cachedFriends) {
				string friend_id = friend.id;
				
				bool skipMe = false;
				if(highscore != null) {
					foreach(HighScore hsPlayer in highscore) {
						if(friend_id == hsPlayer.playerId) {
							if(hsPlayer.score >= score) {
								skipMe = true;
							}
							// Stops at the first entry for this friend.
							break;
						}
					}
				}

				if(!skipMe) {
					players.Add(friend_id);				
				}
			}
			
			// profilePhotoLoaded can add the local player to cachedFriends, so the player's own id
			// is removed here.
			if(players.Contains(GameCenterBinding.playerIdentifier())) {
				players.Remove(GameCenterBinding.playerIdentifier());
			}
			
			if(players.Count > 0) {
				GameCenterBinding.issueScoreChallenge(score, context, boardName, players.ToArray(), message);
			}			
			// Recorded even when nobody qualified, so isChallengeSent treats this score as already
			// sent.
			PlayerPrefs.SetInt("Challenge_" + boardName, score);
		}
	}
	
	public void retrieveFriends()
	{
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			GameCenterBinding.retrieveFriends(true, false);
		}
	}
	
	/// <summary>
	/// Requests ranks 1–100 for the same twelve board names that SetupHighscores creates. Each
	/// board's result arrives separately in scoresLoaded.
	/// </summary>
	public void retrieveScores()
	{
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated()) {
			GameCenterBinding.retrieveScores(true, GameCenterLeaderboardTimeScope.AllTime, 1, 100, "CK3_ScoreGlobal");
			
			GameCenterBinding.retrieveScores(true, GameCenterLeaderboardTimeScope.AllTime, 1, 100, "CK3_CansKnocked");

			for(int i = 0; i < 5; ++i) {
				string world = (i+1).ToString();
				
				string boardName = "CK3_ScoreWorld" + world;
				GameCenterBinding.retrieveScores(true, GameCenterLeaderboardTimeScope.AllTime, 1, 100, boardName);

				boardName = "CK3_ScoreClassic" + world;
				GameCenterBinding.retrieveScores(true, GameCenterLeaderboardTimeScope.AllTime, 1, 100, boardName);
			}
		}
	}
	
	public void getAchievements()
	{
		GameCenterBinding.getAchievements();
	}
	
	/// <summary>
	/// When the id differs from the stored one, clears and saves empty friend and achievement
	/// lists, resets every board and stores the new id. It then refreshes scores and requests the
	/// player's photo, which arrives in profilePhotoLoaded.
	/// </summary>
	private void playerAuthenticated()
	{
		if(playerID != GameCenterBinding.playerIdentifier()) {
			//--new user! we have to clear friend's data
			if(cachedFriends == null) {
				cachedFriends = new List<GCFriend>();
			}
			else {
				cachedFriends.Clear();
			}
			
			if(achievementsCompleted == null) {
				achievementsCompleted = new List<string>();
			}
			else {
				achievementsCompleted.Clear();
			}

			SetObject("GC_Friends", cachedFriends);
			SetObject("AchievementsCompleted", achievementsCompleted);
			
			SetupHighscores();
			
			playerID = GameCenterBinding.playerIdentifier();
			PlayerPrefsWrapper.SetStringSecure("GC_PlayerID", playerID);			
		}
		
		bannersEnabled = false;
		RefreshScores();

		GameCenterBinding.loadProfilePhotoForLocalPlayer();
	}
	
	/// <summary>
	/// Friends and achievements are requested only while their caches are empty. Scores are
	/// requested on every call.
	/// </summary>
	public void RefreshScores()
	{
		if(isAvailableAndAuthenticated()) {
			if(cachedFriends == null || cachedFriends.Count == 0) {
				retrieveFriends();
			}
			
			if(achievementsCompleted == null || achievementsCompleted.Count == 0) {
				getAchievements();
			}

			retrieveScores();
		}
	}
	
	/// <summary>
	/// Clears an existing dictionary before adding keys again, because Dictionary.Add throws on a
	/// duplicate key.
	/// </summary>
	private void SetupHighscores()
	{
		if(highScores == null) {
			highScores = new Dictionary<string, HighScore[]>();
		}
		else {
			highScores.Clear();
		}
		
		highScores.Add("CK3_ScoreGlobal", new HighScore[0]);
		highScores.Add("CK3_CansKnocked", new HighScore[0]);
		
		for(int i = 0; i < 5; ++i) {
			string boardName = "CK3_ScoreWorld" + (i+1).ToString();
			highScores.Add(boardName, new HighScore[0]);
			
			boardName = "CK3_ScoreClassic" + (i+1).ToString();
			highScores.Add(boardName, new HighScore[0]);
		}		
	}

	private void profilePhotoLoaded(string path)
	{
		// The player id is built from the file name by turning every "G" into "G:". For example,
		// "G123.png" gives "G:123". The stored avatar path has all colons removed.
		string playerIDLoaded = Path.GetFileNameWithoutExtension(path).Replace("G", "G:");
		bool exist = false;		
		for(int i = 0; i < cachedFriends.Count; ++i) {
			if(cachedFriends[i].id == playerIDLoaded) {
				cachedFriends[i].avatarPath = path.Replace(":", string.Empty);
				exist = true;
				break;
			}
		}
				
		if(!exist) {
			GCFriend newFriend = new GCFriend();
			newFriend.id = playerIDLoaded;
			newFriend.avatarPath = path.Replace(":", string.Empty);
			cachedFriends.Add(newFriend);
		}
	}
	
	/// <summary>
	/// Failure callbacks leave the caches as they were.
	/// </summary>
	private void profilePhotoFailed(string error)
	{
	}
	
	private void loadPlayerDataFailed(string data)
	{
	}
	
	private void playerDataLoaded(List<GameCenterPlayer> playerData)
	{
		// Merges by id: a known friend gets the new alias and an unknown id is appended.
		// Duplicates within playerData update the entry added earlier in the same loop.
		for(int idx = 0; idx < playerData.Count; ++idx) {
			bool exist = false;		
			for(int i = 0; i < cachedFriends.Count; ++i) {
				if(cachedFriends[i].id == playerData[idx].playerId) {
					exist = true;
					cachedFriends[i].alias = playerData[idx].alias;
					break;
				}
			}
			
			if(!exist) {
				GCFriend friend = new GCFriend();
				friend.id = playerData[idx].playerId;
				friend.alias = playerData[idx].alias;
				cachedFriends.Add(friend);
			}
		}
		
		// Also saves any entries that profilePhotoLoaded added, since that handler does not save.
		SetObject("GC_Friends", cachedFriends);
	}
	
	private void retrieveScoresFailed(string data)
	{
	}
	
	private void scoresLoaded(List<GameCenterScore> scoresData)
	{
		string scoreCategory = string.Empty;
		if(scoresData.Count > 0) {
			// The board is taken from the first entry, so each delivered list is treated as
			// belonging to a single board.
			scoreCategory = scoresData[0].category;
		}
		
		if (scoresData != null && scoresData.Count > 0)
		{
			HighScore[] hscores = new HighScore[scoresData.Count];
			for (var i = 0; i < scoresData.Count; i++)
			{
				hscores[i] = new HighScore();
				hscores[i].playerId = scoresData[i].playerId;
				hscores[i].alias = scoresData[i].alias;
				// Plugin values are cast to int.
				hscores[i].score = (int)scoresData[i].value;
			}
			
			// A category not created by SetupHighscores is added as a new key.
			if(highScores.ContainsKey(scoreCategory)) {
				highScores[scoreCategory] = hscores;
			}
			else {
				highScores.Add(scoreCategory, hscores);
			}
			
			// Saves only the selected board. The event fires after storing, so listeners read the
			// new array.
			SaveHiscores();
			if(EventUpdateScoreToBeat != null) {
				EventUpdateScoreToBeat(scoreCategory);
			}
		}
	}

	private void loadAchievementsFailed(string data)
	{
	}

	private void achievementsLoaded(List<GameCenterAchievement> data)
	{
		// Does nothing while offline. Otherwise, remote completions are added locally, and ids
		// complete locally but incomplete remotely are reported again at 100.
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			foreach(GameCenterAchievement achievement in data) {
				if(achievement.completed)
				{
					if(!achievementsCompleted.Contains(achievement.identifier)) {
						achievementsCompleted.Add(achievement.identifier);				
					}
				}
				else if( (achievementsCompleted.Contains(achievement.identifier))
				   && (GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated())) {
					GameCenterBinding.reportAchievement(achievement.identifier, 100);		//Complete
				}
			}
		
			SetObject("AchievementsCompleted", achievementsCompleted);
			
			if(!bannersEnabled) {
				bannersEnabled = true;
				GameCenterBinding.showCompletionBannerForAchievements();
			}
		}
	}
	
	public void login()
	{
		if(GameCenterBinding.isGameCenterAvailable()) {
			GameCenterBinding.authenticateLocalPlayer();
		}
	}
	
	private void OnApplicationPause(bool bPause)
	{
		// On resume (bPause false) the app signs in again if the player is signed out.
		if(!bPause && (!GameCenterBinding.isPlayerAuthenticated()) && GameCenterBinding.isGameCenterAvailable()) {
			GameCenterBinding.authenticateLocalPlayer();
		}
	}

	/// <summary>
	/// The selected board's scores are saved under "HScores_" plus its name, and nothing is saved
	/// when no board is selected or the board has no entry.
	/// </summary>
	private void SaveHiscores()
	{
		string board = PlayerPrefs.GetString("SelectedBoard");
		if(board != string.Empty && highScores != null && highScores.ContainsKey(board)) {
			// Recording the key here lets a later LoadHiscores for the same board skip reading it
			// back.
			loadedHiscoresName = "HScores_" + board;
			SetObject(loadedHiscoresName, highScores[board]);
		}
	}

	/// <summary>
	/// Example: SelectedBoard "CK3_ScoreWorld2" reads key "HScores_CK3_ScoreWorld2" into the
	/// "CK3_ScoreWorld2" entry. Nothing happens when no board is selected or that key was the last
	/// one handled.
	/// </summary>
	private void LoadHiscores()
	{
		string board = PlayerPrefs.GetString("SelectedBoard");
		if(board != string.Empty) {
			board = "HScores_" + board;
			if(board != loadedHiscoresName) {
				loadedHiscoresName = board;
				HighScore[] saved = GetObject(loadedHiscoresName, typeof(HighScore[])) as HighScore[];
				if(saved != null) {
					highScores[PlayerPrefs.GetString("SelectedBoard")] = saved;
				}
			}
		}
	}
	
	/// <summary>
	/// Walks from the last entry toward the first and returns the first entry above score, or the
	/// first entry if none is higher. Example: [900, 700, 500] with score 600 gives 700; score 1000
	/// gives 900. Returns null for an empty array, and throws on an unknown category.
	/// </summary>
	public HighScore GetHiscoreToBeat(string category, int score)
	{
		HighScore hiscoreToBeat = null;
		
		HighScore[] hiscores = highScores[category];
		if(hiscores != null && hiscores.Length > 0) {
			for(int idx = hiscores.Length - 1; idx >= 0; --idx) {
				hiscoreToBeat = hiscores[idx];
						
				if(hiscores[idx].score > score) {
					break;
				}					
			}
		}
		
		return hiscoreToBeat;
	}
	
	/// <summary>
	/// Returns null when no friend has this id or the photo file is missing. Each call loads the
	/// file into a new texture; LoadImage resizes the 256×256 placeholder to the image.
	/// </summary>
	public Texture2D GetPlayerPhoto(string id)
	{
		Texture2D photo = null;
		
		foreach(GCFriend friend in cachedFriends) {
			if(friend != null && friend.id == id) {
				if(File.Exists(friend.avatarPath)) {
					byte[] fileData = File.ReadAllBytes(friend.avatarPath);			
					if(fileData != null) {
						photo = new Texture2D(256, 256);
						photo.LoadImage(fileData);					
					}
				}
				break;
			}
		}
		
		return photo;
	}

	private void LoadAchievements()
	{
		achievementsCompleted = GetObject("AchievementsCompleted", typeof(List<string>)) as List<string>;
		if(achievementsCompleted == null) {
			achievementsCompleted = new List<string>();		
		}
	}
	
	/// <summary>
	/// Clears only the local record; nothing is sent to Game Center.
	/// </summary>
	public void ResetAchievements()
	{
		achievementsCompleted.Clear();
		PlayerPrefs.DeleteKey("AchievementsCompleted");
	}

	/// <summary>
	/// Returns null when the key is missing or empty. Otherwise deserializes the stored XML as the
	/// given type, and malformed content makes XmlSerializer throw.
	/// </summary>
	public static object GetObject(string name, Type type)
	{
		string xmlContent = PlayerPrefs.GetString(name, string.Empty);
		if(xmlContent == string.Empty) {
			return null;
		}
		
		XmlSerializer deserializer = new XmlSerializer(type);
		object result;
		
		using (StringReader reader = new StringReader(xmlContent))
		{
			result = deserializer.Deserialize(reader);
		}

		return result;
	}
	
	public static void SetObject(string name, object value)
	{
		string xmlContent = string.Empty;
		// A null value stores an empty string, which GetObject reads back as null.
		if(value != null) {
			XmlSerializer serializer = new XmlSerializer(value.GetType());
			using (MemoryStream stream = new MemoryStream())
			{
				serializer.Serialize(stream, value);
			
				xmlContent = Encoding.UTF8.GetString(stream.ToArray());
				// Drops any characters before the first '<' so the stored text starts at the XML
				// itself.
				int iErasePos = xmlContent.IndexOfAny(new char[] {'<'});
				if(iErasePos > 0) {
					xmlContent = xmlContent.Remove(0, iErasePos);
				}
			}
		}
		
		PlayerPrefs.SetString(name, xmlContent);
	}
}
