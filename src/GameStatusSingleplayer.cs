/*
 * Runs one level of a can-knocking throwing game: it tracks the registered dynamic objects (cans,
 * balls, toxic items), the score, the balls left, pause state and the slow-motion time scale.
 * Objects report themselves through RegisterObject and UnregisterObject. Knocking the last
 * required can, or running out of balls, schedules CheckComplete, which sets isComplete so that
 * Update waits for the cans to settle before it invokes LevelComplete or LevelFailed. Classic mode
 * scores cans times a multiplier and chains levels through endlessLevel, while other modes pause
 * and show a success or failure menu. Awake publishes the static instance and OnDestroy clears it,
 * and RestartLevel calls Cleanup to reset per-level state before the spawner reloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameStatusSingleplayer : MonoBehaviour
{
	public CustomTextMesh scoreText;
	public CustomTextMesh scoreTextGlow;

	/// <summary>
	/// Real seconds between unpaused Update frames, taken from Time.realtimeSinceStartup so it
	/// ignores timeScale; it is zero while paused.
	/// </summary>
	public static float realtimeDelta;

	private float scoreCurrent;
	/// <summary>
	/// Value shown on screen, eased each frame toward cansClassic in Classic mode.
	/// </summary>
	private float cansCurrent;
	/// <summary>
	/// Sum of AddScore calls; GetScore returns it outside Classic mode.
	/// </summary>
	private int scoreTarget;
	[HideInInspector]
	public int scoreMultiplier;
	[HideInInspector]
	public int newScoreMultiplier;
	[HideInInspector]
	public int powershots;
	/// <summary>
	/// Required cans still registered; when it drops to zero the completion check starts.
	/// </summary>
	private int cansNo;
	[HideInInspector]
	public int cansClassic;

	/// <summary>
	/// Last applied upgrade index; it is reset to -1 so the next Update comparison differs from any
	/// index in 0..Length-1 and triggers UpgradeBalls.
	/// </summary>
	private int ballsLevel;

	/// <summary>
	/// Set by CheckComplete; Update then counts timeOut down before it decides the outcome.
	/// </summary>
	private bool isComplete;
	/// <summary>
	/// Latched once a strike is awarded, so later CheckComplete calls do not re-evaluate the
	/// multiplier.
	/// </summary>
	private bool isStrike;
	/// <summary>
	/// Latch that keeps Update from scheduling LevelComplete or LevelFailed more than once.
	/// </summary>
	private bool showStats;
	private bool toxicFail;
	private bool toxicKnocked;
	private bool newRecordDisplayed;

	public MenuObject guiSuccess;
	public MenuObject guiFailed;
	public MenuObject guiTutorial;
	public MenuObject guiClassic;
	
	/// <summary>
	/// Balls left to throw: 5 at start in Classic mode, 3 otherwise.
	/// </summary>
	private int balls;
	private int ballsThrown;
	/// <summary>
	/// Required cans counted in the last unpaused Update; PlayFailedSfx reads it.
	/// </summary>
	private int cans;
	private int levelCansKnocked;
	private double prevRealtime;
	private double realStartTime;

	public static bool isRestarting;
	public static bool isLoading;

	[HideInInspector]
	public bool paused;
	/// <summary>
	/// Guards FreezeObjects and UnfreezeObjects so each applies only on a state change.
	/// </summary>
	private bool freezed;
	private float pausedTimeScale;
	private float pauseStartTime;
	/// <summary>
	/// Total seconds spent paused, subtracted in GameTime.
	/// </summary>
	private float pauseTime;

    [HideInInspector]
    public float gameStartTime;
    private float gameEndTime;

	/// <summary>
	/// Raised by LaunchBulletTime and lowered when Update plays the bullet-time-off sound.
	/// </summary>
	public static bool isBooletTime;
	
	[NonSerialized]
	public int unlockedWorld;
	[NonSerialized]
	public int unlockedEndless;
	[NonSerialized]
	public bool unlockedComingSoon;
	[NonSerialized]
	public int endlessLoop;
	[NonSerialized]
	public float endlessLoopTimer;
	[NonSerialized]
	public int endlessMaxMultiplierLevels;
	
	/// <summary>
	/// Seconds that CheckComplete gives objects to settle before a failure is decided.
	/// </summary>
	public float successCheckTimeOut = 3;
	private float timeOut;
	
	/// <summary>
	/// Name of a result method that arrived while paused; Pause(false) invokes it 0.5 s later.
	/// </summary>
	private string invokeAfterPause;
	
	public SpawnPoint ballSpawnPoint;
	public GameObject shootPlane;
	public GameObject shootCamera;

	public GameObject frontBarrier;
	public GameObject upBarrier;
	public GameObject debugHitPoint;

	[HideInInspector]
	public bool isFinished;
	/// <summary>
	/// Whether fixedDeltaTime is currently the detailed value, so Update writes it only on
	/// transitions.
	/// </summary>
	private bool intenseUpdate;

	[HideInInspector]
	public Ball selectedBall;
	
	public Vector3[] startBallPositions;
	public Vector3 ballSpawnForceDir;
	public float ballSpawnForce;
	
	public CameraFX cameraFX;

	public GameObject defaultScorePopup;

	public GameObject fxPowershotStart;
	public GameObject fxPowershotHit;
	public GameObject fxPowershotEndlessHit;

	public GameObject[] fxStrike;

	public GameObject gameSettingsPrefab;

	public GameObject ballDemo;
	public ShopItem[] ballUpgrades;
	public ShopItem[] ballPowerups;

	public GameObject[] plates;
	
	/// <summary>
	/// Background particles: Awake captures them from "BKG", and LevelStart captures the level's
	/// from "/Level/BKG".
	/// </summary>
	private ParticleEmitter[] particleEmitters;
	private ParticleSystem[] particleSystems;
	
	private ParticleEmitter[] levelParticleEmitters;
	private ParticleSystem[] levelParticleSystems;
	[HideInInspector]
	public LevelConfig levelConfig;

	public GameObject tutorialThrowArrow;
	public GameObject tutorialShopArrow;
	/// <summary>
	/// Seconds until the tutorial throw arrow appears; Infinity waits for LevelStart to set it, and
	/// -1 disables it.
	/// </summary>
	private float arrowTimer;

	private List<DynamicObject> objects;
	/// <summary>
	/// Objects already knocked or removed; they are kept so that pausing still freezes them.
	/// </summary>
	private List<DynamicObject> unregisteredObjects;
	/// <summary>
	/// Slow-motion sources; Update applies the lowest time scale among them.
	/// </summary>
	private List<BulletTime> activeBulletTimes;

	public GameObject ballHitFx;
	public GameObject canFloorHitFx;
	public GameObject toxicFailFx;

	public float floorHeight;
	
	public AnimationCurve flightTimeScale;
	public AnimationCurve throwForceMult;
	public AnimationCurve defaultBulletTime;

	public CustomAudioSourceData canCollisionAudio;
	public CustomAudioSourceData canHitAudio;
	public CustomAudioSourceData ballHitAudio;
	public CustomAudioSourceData ballHitMetalAudio;
	public CustomAudioSourceData ballThrowAudio;
	public AudioClip bulletTimeOnClip;
	public AudioClip bulletTimeOffClip;
	
	private AudioSource audienceAudioSource;
	public CustomAudioSourceData audienceStartGameAudio;
	public AudioClip audienceStartGameBase;
	public CustomAudioSourceData audienceSuccessAudio;
	public AudioClip audienceSuccessBase;
	public CustomAudioSourceData audienceSuccessLastCanAudio;
	public AudioClip audienceSuccessLastCanBase;
	public CustomAudioSourceData audienceThrowFailedAudio;
	public AudioClip audienceThrowFailedBase;
	public CustomAudioSourceData audienceFailedAudio;
	public AudioClip audienceFailedBase;
	public CustomAudioSourceData audienceFailedMissedAudio;
	public AudioClip audienceFailedMissedBase;
	public static GameMode gameMode = GameMode.Singleplayer;
	public static int endlessLevel = 0;

	private Plane rightPlane;
	private Plane leftPlane;
	
	public static GameStatusSingleplayer instance = null;
	
	void Awake()
	{	
		// Music plays only when the EnableMusic preference, 1 by default, is 1.
		if(audio)
		{
			if(PlayerPrefs.GetInt("EnableMusic", 1) == 1)
			{
				CustomAudioSource custom_audio = GetComponent<CustomAudioSource>();
				if(audio.clip)
				{
					audio.Play();
				}
				else if(custom_audio)
				{
					custom_audio.Play();
				}
				audio.Play();
			}
			else
			{
				audio.Stop();
			}
		}
		// Statics persist across scene loads, so they are reset here along with per-run state.
		endlessLevel = 0;
		MenuManager.freezedIngameGui = false;
		isLoading = true;
		toxicFail = false;
		toxicKnocked = false;
		unlockedWorld = -1;
		unlockedEndless = -1;
		unlockedComingSoon = false;
		powershots = 0;
		endlessLoop = 0;
		endlessMaxMultiplierLevels = 0;
		
		// Removes any tagged balls already in the scene, so only spawned balls take part.
		GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
		foreach(GameObject ball in balls)
		{
			Destroy(ball);
		}
		GameObject bkg = GameObject.Find("BKG");
		if(bkg)
		{
			particleEmitters = bkg.GetComponentsInChildren<ParticleEmitter>();
			particleSystems = bkg.GetComponentsInChildren<ParticleSystem>();
		}
		// Clears any slow motion left over from a previous scene.
		Time.timeScale = 1;
		if(gameMode == GameMode.Classic)
		{
			this.balls = 5;
		}
		else
		{
			this.balls = 3;
		}

		instance = this;
		showStats = false;
		isFinished = false;
		isBooletTime = false;
		newRecordDisplayed = false;
		cansNo = 0;
		levelCansKnocked = 0;
		cansClassic = 0;
		scoreCurrent = scoreTarget = 0;
		cansCurrent = 0;
		newScoreMultiplier = scoreMultiplier = 1;
		ballsLevel = -1;
		ballsThrown = 0;
		timeOut = 0;

		objects = new List<DynamicObject>();
		unregisteredObjects = new List<DynamicObject>();

		activeBulletTimes = new List<BulletTime>();
		
		invokeAfterPause = string.Empty;
		
		pauseTime = 0;
		pauseStartTime = 0;
		prevRealtime = Time.realtimeSinceStartup;
		realtimeDelta = 0;
		// Per-world time limit; in Classic mode Update counts it down.
		endlessLoopTimer = GameSettings.instance.GetWorldEndlessTimeLimit();

		// The plate objects serve as templates; ShowPlates spawns active copies of them instead.
		foreach(GameObject plate in plates)
			plate.SetActive(false);

		canCollisionAudio.Init();
		canHitAudio.Init();
		ballHitAudio.Init();
		ballHitMetalAudio.Init();
		ballThrowAudio.Init();

		// Child AudioSource that plays the audience add-on layers apart from the main source,
		// which plays music and the base clips.
		GameObject audience_addon = new GameObject("audience_addon");
		audience_addon.transform.parent = transform;
		audienceAudioSource = audience_addon.AddComponent<AudioSource>();
		audienceAudioSource.audio.playOnAwake = false;

		// Each audience layer shares the child source, and each base clip is loaded by reference.
		audienceStartGameAudio.Init(audienceAudioSource.audio);
		AudioManager.LoadSFX(ref audienceStartGameBase);
		audienceSuccessAudio.Init(audienceAudioSource.audio);
		AudioManager.LoadSFX(ref audienceSuccessBase);
		audienceSuccessLastCanAudio.Init(audienceAudioSource.audio);
		AudioManager.LoadSFX(ref audienceSuccessLastCanBase);
		audienceThrowFailedAudio.Init(audienceAudioSource.audio);
		AudioManager.LoadSFX(ref audienceThrowFailedBase);
		audienceFailedAudio.Init(audienceAudioSource.audio);
		AudioManager.LoadSFX(ref audienceFailedBase);
		audienceFailedMissedAudio.Init(audienceAudioSource.audio);
		AudioManager.LoadSFX(ref audienceFailedMissedBase);

		AudioManager.LoadSFX(ref bulletTimeOnClip);
		AudioManager.LoadSFX(ref bulletTimeOffClip);
	}
	
	void Start()
	{
		// -1 marks that the level has not been won yet; UnregisterObject sets the real time once.
		gameEndTime = -1;
		if(GameSettings.instance)
		{
			cansCurrent = 0;
		}
		
		ShowPlates();
		ShowBkgParticles();

		// The first level of the first world gets a tutorial throw arrow; the timer waits at
		// Infinity until LevelStart sets it to 4 s.
		if(gameMode == GameMode.Singleplayer && GameSettings.instance.selectedLevel == 0 && GameSettings.instance.selectedWorld == 0)
		{
			arrowTimer = Mathf.Infinity;
			GameObject go = (GameObject)Instantiate(tutorialThrowArrow);
			go.SetActive(false);
		}
		else
		{
			arrowTimer = -1;
		}
	}

	void OnDestroy()
	{
		CancelInvoke();
		instance = null;
	}

    public Vector3 FixScoresPosition(Vector3 point)
    {
        return point;
    }

	public void TargetHit(int hit)
	{
	}
	
	/// <summary>
	/// The registered flag stops an object being counted twice; only required cans raise cansNo.
	/// </summary>
	public void RegisterObject(DynamicObject go)
	{
		if(!go.registered)
		{
			objects.Add(go);
			go.registered = true;
			if(go.type == DynamicObjectType.Can)
			{
				Puszka can = (Puszka)go;
				if(can.isRequired)
				{
					cansNo++;
				}
			}

			// A ball that registers after every required can is down pops a score at once and
			// extends the settle timeout by 1 s.
			if(go.type == DynamicObjectType.Ball && cansNo <= 0)
			{
				Ball ball = (Ball)go;
				ball.PopupScore(1);
				timeOut += 1;
			}
		}
	}

	/// <summary>
	/// Ignored while loading, after the level finishes, or without a menu manager, so objects
	/// removed in those phases count as neither knocks nor achievements.
	/// </summary>
	public void UnregisterObject(DynamicObject go)
	{
		if(isLoading || isFinished || !MenuManager.instance)
			return;

		if(go.registered)
		{
			if(go.type == DynamicObjectType.Can)
			{
				Achievements.instance.CansKnocked += 1;
				levelCansKnocked++;
			}
			else if(go.type == DynamicObjectType.Ball)
			{
				Ball ball = (Ball)go;
				if(ball.missed)
				{
					Achievements.instance.BallsMissed += 1;
				}
			}
			else if(go.type == DynamicObjectType.Toxic)
			{
				Achievements.instance.ToxicCansKnocked += 1;

				// In Classic mode a toxic item costs a ball: the first resting, unthrown,
				// non-kinematic ball is removed with a failure effect; if there is none,
				// RemoveBall lowers the count instead.
				toxicKnocked = true;
				if(gameMode == GameMode.Classic && !showStats)
				{
					bool comsumed = false;
					foreach(DynamicObject obj in objects)
					{
						if(obj && obj.type == DynamicObjectType.Ball)
						{
							Ball ball = (Ball)obj;
							if(!ball.isKinematic && !ball.thrown  && !ball.toxicFail)
							{
								LevelSpawner.instance.SpawnObject(toxicFailFx, ball.transform.position, Quaternion.identity);
								ball.RemoveToxic();
								ball.Unregister();
								comsumed = true;
								break;
							}
						}
					}
					if(!comsumed)
					{
						RemoveBall();
					}
				}
			}
			else if (go.gameObject.CompareTag("plate"))
			{
				Achievements.instance.PlatesDestroyed += 1; 
			}
			else if(go.gameObject.CompareTag("propSolid"))
			{
				Achievements.instance.PropSolidKnocked += 1;
			}
			
			go.registered = false;

			// Moved to unregisteredObjects rather than dropped, so pausing still freezes it.
			unregisteredObjects.Add(go);
			objects.Remove(go);
			
			if(go.type == DynamicObjectType.Can)
			{
				GameSettings.instance.cansTotal += 1;

				if(gameMode == GameMode.Classic)
				{
					// With a multiplier of 3, each can adds 3 to the Classic score.
					cansClassic += scoreMultiplier;
					int scoreClassic = GameSettings.instance.GetScoreClassic();

					// The new-record banner shows at most once per run, the first time the run
					// beats the saved Classic score.
					if(MenuManager.instance && !newRecordDisplayed && cansClassic > scoreClassic)
					{
						newRecordDisplayed = true;
						MenuManager.instance.ShowNewRecord(true);
					}

					int world = GameSettings.instance.selectedWorld;
					// World index 0 maps to board number 1, for example "CK3_ScoreClassic1".
					string boardName = GetBoardName(world + 1);
					MenuManager.instance.UpdateScoreToBeat(boardName, Mathf.Max(cansClassic, scoreClassic));
				}

				Puszka can = (Puszka)go;
				if(can.isRequired)
				{
					cansNo--;
					// Last required can: the end time is recorded once, ball score popups are
					// staggered at 0.15, 0.40, 0.65 s and so on, and CheckComplete runs 1 s later.
					if(cansNo <= 0)
					{
						if(gameEndTime <= 0)
						{
							gameEndTime = GameTime();
						}

						float delay = 0.15f;
						foreach(DynamicObject obj in objects)
						{
							if(obj.type == DynamicObjectType.Ball)
							{
								Ball ball = (Ball)obj;
								if(ball)
								{
									ball.PopupScore(delay);
									delay += 0.25f;
								}
							}
						}
						Invoke("CheckComplete", 1.0f);
					}
				}
			}
		}
	}
	
	public void RegisterObject(GameObject go)
	{
		// Resolves the DynamicObject component and hands it to the typed overload.
		DynamicObject handle = (DynamicObject)go.GetComponent(typeof(DynamicObject));
		RegisterObject(handle);
	}
	
	public void UnregisterObject(GameObject go)
	{
		DynamicObject handle = (DynamicObject)go.GetComponent(typeof(DynamicObject));
		UnregisterObject(handle);
	}
	
	public void AddScore(int val)
	{
		scoreTarget += val;
	}
	
	/// <summary>
	/// Classic mode reports knocked cans times multiplier; other modes report the AddScore total.
	/// </summary>
	public int GetScore()
	{
		if(gameMode == GameMode.Classic)
		{
			return cansClassic;
		}
		else
		{
			return scoreTarget;
		}
	}
	
	/// <summary>
	/// Capped at 9; the value is only staged here and shown in the menu, and it takes effect at the
	/// next RestartLevel(false).
	/// </summary>
	private void SetMultiplier(int multiplier)
	{
		newScoreMultiplier = Mathf.Min(multiplier, 9);

		if(MenuManager.instance)
		{
			MenuManager.instance.SetMultiplier(newScoreMultiplier);
		}
	}
	
	/// <summary>
	/// The slow-motion-on sound plays only if the game is not already slowed below 0.3.
	/// </summary>
	public void LaunchBulletTime(BulletTime bullet)
	{
		if(Time.timeScale >= 0.3f)
		{
			AudioSource.PlayClipAtPoint(bulletTimeOnClip, Vector3.zero);
		}
		isBooletTime = true;
		activeBulletTimes.Add(bullet);
	}
	
	public void RemoveBulletTime(BulletTime bullet)
	{
		activeBulletTimes.Remove(bullet);
	}
	
	/// <summary>
	/// When unpaused, Update combines bullet-time scales, advances timers, watches object speeds
	/// and runs the settle check; paused frames leave the time scale at 1, because pausing freezes
	/// objects instead.
	/// </summary>
	void Update()
	{
		if(scoreText && GameSettings.instance)
		{
			if(gameMode == GameMode.Classic)
			{
				cansCurrent = Mathf.Lerp(cansCurrent, (float)cansClassic, 0.15f);
				scoreText.text = Mathf.RoundToInt(cansCurrent).ToString();
				scoreTextGlow.text = Mathf.RoundToInt(cansCurrent).ToString();
			}

			// Swaps every registered ball whenever the saved upgrade level differs from the
			// applied one.
			if(Mathf.Clamp(GameSettings.instance.ballsLevel, 0, ballUpgrades.Length - 1) != ballsLevel)
			{
				UpgradeBalls();
			}
		}	

		// With no active bullet times this stays 1; it is always written to Time.timeScale at the
		// end of the frame.
		float bulletTime = 1.0f;
		if(!paused)
		{
			foreach(BulletTime bullet in activeBulletTimes)
			{
				if(bullet != null)
				{
					bulletTime = Mathf.Min(bullet.GetTimeScale(), bulletTime);
				}
			}
			
			//Stop bullet-time sfx
			if(isBooletTime && bulletTime > Time.timeScale && bulletTime >= 0.3f && activeBulletTimes.Count == 1)
			{
				AudioSource.PlayClipAtPoint(bulletTimeOffClip, Vector3.zero);
				isBooletTime = false;
			}
			
			if(gameMode == GameMode.Classic)
				endlessLoopTimer -= Time.deltaTime;

			double currentRealtime = Time.realtimeSinceStartup;
			// Measured even under slow motion, because realtimeSinceStartup is unscaled.
			realtimeDelta = (float)(currentRealtime - prevRealtime);
			prevRealtime = currentRealtime;
			
			if(arrowTimer > 0)
			{
				// Real time multiplied by timeScale, so the arrow countdown slows with bullet
				// time; after it fires, it repeats every 3 s until PlayCanHitSfx disables it.
				arrowTimer -= realtimeDelta * Time.timeScale;
				if(arrowTimer <= 0)
				{
					if(tutorialThrowArrow)
					{
						GameObject go = LevelSpawner.instance.SpawnObject(tutorialThrowArrow);
						go.SetActive(true);
						go.animation.Play();
						arrowTimer += 3.0f;
					}
				}
			}
			
			// Despite their names, these hold the highest squared linear and angular speeds among
			// required cans.
			float sumVel = 0;
			float sumAngVel = 0;
			bool fastBallMoving = false;
			int cansCount = 0;
			
			foreach(DynamicObject go in objects)
			{
				if(go)
				{
					if(go.type == DynamicObjectType.Can)
					{
						Puszka can = (Puszka)go;
						if(can.isRequired)
						{
							sumVel = Mathf.Max(sumVel, go.rigidbody.velocity.sqrMagnitude);
							sumAngVel = Mathf.Max(sumAngVel, go.rigidbody.angularVelocity.sqrMagnitude);
							cansCount++;
						}
					}
					else if(go.type == DynamicObjectType.Ball)
					{
						// A squared speed above 800 means a speed above about 28.3 units per
						// second.
						if(go.rigidbody.velocity.sqrMagnitude > 800)
						{
							fastBallMoving = true;
						}
					}
				}
			}
			cans = cansCount;

			// A fast ball switches physics to the detailed fixed step; the normal step returns
			// once no ball is that fast.
			if(fastBallMoving)
			{	
				if(!intenseUpdate)
				{
					Time.fixedDeltaTime = QualityManager.selected.detailedFixedDeltaTime;
				}
				intenseUpdate = true;
			}
			else
			{
				if(intenseUpdate)
				{
					Time.fixedDeltaTime = QualityManager.selected.fixedDeltaTime;
				}
				intenseUpdate = false;
			}
			
			if(isComplete && !showStats)
			{
				timeOut -= Time.deltaTime;
				// The outcome is decided at once when no required cans remain; otherwise it waits
				// until timeOut has run out and every required can is nearly still, with squared
				// speed below 0.0001, or speed under 0.01.
				if(cansNo <= 0 || (timeOut <= 0 && sumVel < 0.0001f && sumAngVel < 0.0001f))
				{
					showStats = true;

					// Success also needs a ball count that is not negative.
					if(cansNo <= 0 && balls >= 0)
					{
						PlayCompleteSfx();
						Invoke("LevelComplete", 1.0f);
					}
					else
					{
						PlayFailedSfx();
						Invoke("LevelFailed", 1.0f);
					}
				}
			}
		}
		else
		{
			// Keeps the baseline current while paused, so the first frame after resuming does not
			// count the paused time.
			prevRealtime = Time.realtimeSinceStartup;
			realtimeDelta = 0;
		}

		Time.timeScale = bulletTime;
	}
	
	/// <summary>
	/// Refunds one throw. Singleplayer always spawns a ball; other modes spawn only while balls
	/// plus queued spawns is at most 3, and otherwise just raise the count.
	/// </summary>
	public void BonusBall()
	{
		ballsThrown--;
		if(gameMode == GameMode.Singleplayer)
		{
			AddBall("Ball");
		}
		else if(balls + ballSpawnPoint.GetQueueSize() <= 3)
		{
			AddBall("Ball");
		}
		else
		{
			balls++;
		}
	}
	
	public void AddBall(string ball_name)
	{

		balls++;

		// While required cans remain, a new ball cancels a pending or active completion check so
		// the player can keep throwing.
		if(cansNo > 0)
		{
			isComplete = false;
			timeOut = 0;
			if(IsInvoking("CheckComplete"))
			{
				CancelInvoke("CheckComplete");
			}
		}
		if(ballSpawnPoint)
		{
			ballSpawnPoint.Spawn("Ball");
		}
	}

	public int GetBalls()
	{
		return balls;
	}

    public List<DynamicObject> GetRegisteredObjects()
    {
        return objects;
    }

	/// <summary>
	/// Counts registered balls that have not been thrown yet.
	/// </summary>
	public int GetBallsOnPlatform()
	{
		int balls = 0;
		for(int i=0; i<objects.Count; i++)
		{
			DynamicObject handle = objects[i];
			if(handle)
			{
				Ball ball = handle.gameObject.GetComponent<Ball>();
				if(ball && !ball.IsThrown())
				{
					balls++;
				}
			}
		}
		return balls;
	}

	/// <summary>
	/// Called per throw. In Classic mode a replacement spawns while 3 or more balls remain after
	/// the decrement: 5 to 4 spawns one, 3 to 2 does not.
	/// </summary>
	public void RemoveBall()
	{
		balls--;
		ballsThrown++;
		Achievements.instance.ThrownBall += 1;
		if(gameMode == GameMode.Classic)
		{
			if(balls >= 3)
			{	
				ballSpawnPoint.Spawn("Ball");
			}
		}
		// With no balls left, the outcome check runs after 1.5 s unless one is already under way.
		if(balls <= 0)
		{
			if(!isComplete)
			{
				Invoke("CheckComplete", 1.5f);
			}
		}
	}
	
	/// <summary>
	/// The demo build always uses ballDemo; otherwise the saved level is clamped into ballUpgrades
	/// and cached in ballsLevel.
	/// </summary>
	public GameObject GetCurrentBallPrefab()
	{
		GameObject new_prefab = null;
		if(GameSettings.instance.demoVersion)
		{
			new_prefab = ballDemo;
		}
		else
		{
			ballsLevel = Mathf.Clamp(GameSettings.instance.ballsLevel, 0, ballUpgrades.Length - 1);
			new_prefab = ballUpgrades[ballsLevel].prefab;
		}
		return new_prefab;
	}
	
	public void CreateBalls()
	{
		GameObject new_prefab = GetCurrentBallPrefab();
		ballsLevel = Mathf.Clamp(GameSettings.instance.ballsLevel, 0, ballUpgrades.Length - 1);
		
		// Classic mode spawns no more balls than remain: 2 balls with 3 start positions spawns 2.
		int ballsToSpawn = startBallPositions.Length;
		if((gameMode == GameMode.Classic) && (balls < startBallPositions.Length))
			ballsToSpawn = balls;
		
		for(int i = 0; i < ballsToSpawn; i++)
		{
			Vector3 startPos = startBallPositions[i];
			// Left-handed players get start positions mirrored across x.
			if(GameSettings.instance.leftHandedPlayer)
				startPos.x *= -1.0f;
			
			GameObject go = LevelSpawner.instance.SpawnObject(new_prefab, startPos, Quaternion.identity);
			Ball ball = go.GetComponent<Ball>();
			if(ball)
			{
				ball.level = ballsLevel;
				if(ball.rigidbody)
				{
					ball.rigidbody.AddForce(ballSpawnForceDir.normalized * ballSpawnForce, ForceMode.Force);
				}
			}
		}
	}

	/// <summary>
	/// Replaces each registered ball with the current upgrade prefab, copying transform, parent,
	/// motion and the ball's own kinematic and velocity fields.
	/// </summary>
	public void UpgradeBalls()
	{
		GameObject new_prefab = GetCurrentBallPrefab();
		ballsLevel = Mathf.Clamp(GameSettings.instance.ballsLevel, 0, ballUpgrades.Length - 1);
		
		for(int i=0; i<objects.Count; i++)
		{
			DynamicObject handle = objects[i];
			if(handle)
			{
				Ball ball = handle.gameObject.GetComponent<Ball>();
				if(ball)
				{
					// Collisions on the old ball are turned off before the new one spawns in the
					// same place, so the two do not collide.
					ball.rigidbody.detectCollisions = false;
				
					GameObject go = LevelSpawner.instance.SpawnObject(ballUpgrades[ballsLevel].prefab, ball.transform.position, ball.transform.rotation);
					Ball ball_new = go.GetComponent<Ball>();
					if(ball_new)
					{
						ball_new.level = ballsLevel;
					}
					go.transform.parent = ball.transform.parent;
					go.rigidbody.position = ball.transform.position;
					go.rigidbody.rotation = ball.transform.rotation;
					
					if(!ball.rigidbody.isKinematic)
					{
						go.rigidbody.angularVelocity = ball.rigidbody.angularVelocity;
						go.rigidbody.velocity = ball.rigidbody.velocity;
					}
					go.rigidbody.isKinematic = ball.rigidbody.isKinematic;
					ball_new.isKinematic = ball.isKinematic;
					ball_new.angularVelocity = ball.angularVelocity;
					ball_new.velocity = ball.velocity;
					
					Destroy(ball.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Swaps one ball for a powerup prefab; the index is clamped into ballPowerups and the new ball
	/// gets level 4.
	/// </summary>
	public void UpgradeBall(Ball ball, int powerup_idx)
	{		
		int idx = Mathf.Clamp(powerup_idx, 0, ballPowerups.Length - 1);
		if(ball)
		{
			ball.rigidbody.detectCollisions = false;
			
			GameObject go = LevelSpawner.instance.SpawnObject(ballPowerups[idx].prefab, ball.transform.position, ball.transform.rotation);
			Ball ball_new = go.GetComponent<Ball>();
			if(ball_new)
			{
				ball_new.level = 4;
			}
			
			go.transform.parent = ball.transform.parent;
			go.rigidbody.position = ball.transform.position;
			go.rigidbody.rotation = ball.transform.rotation;
					
			go.rigidbody.isKinematic = ball.isKinematic;
			go.rigidbody.angularVelocity = ball.angularVelocity;
			go.rigidbody.velocity = ball.velocity;
					
			Destroy(ball.gameObject);			
		}
	}
	
	/// <summary>
	/// A strike needs Classic mode, all required cans down, at most one throw and no toxic knock;
	/// it raises the multiplier by one, and any other result resets it to 1. Either way the settle
	/// timeout starts.
	/// </summary>
	void CheckComplete()
	{
		if(!isStrike)
		{
			if(cansNo <= 0 && gameMode == GameMode.Classic && ballsThrown <= 1 && !toxicKnocked)
			{
				isStrike = true;
				if(LevelSpawner.instance)
				{
					LevelSpawner.instance.SpawnObject(fxStrike[UnityEngine.Random.Range(0, fxStrike.Length)]);
				}
				SetMultiplier(scoreMultiplier + 1);
			}
			else
			{
				SetMultiplier(1);
			}
		}
		isComplete = true;
		timeOut = successCheckTimeOut;
	}
	
	/// <summary>
	/// A Classic strike plays one of two audience cues at 50/50; a Classic non-strike plays only a
	/// base clip at volume 0.7 to 1. Other modes report an achievement when the ball count is still
	/// 3.
	/// </summary>
	void PlayCompleteSfx()
	{
		if(gameMode == GameMode.Classic)
		{
			if(isStrike)
			{
				if(UnityEngine.Random.Range(0.0f, 1.0f) >= 0.5f)
				{
					PlayAudience(audienceSuccessLastCanBase, audienceSuccessLastCanAudio);
				}
				else
				{
					PlayAudience(audienceSuccessBase, audienceSuccessAudio);
				}
			}
			else
			{
				AudioClip clip = null;
				if(UnityEngine.Random.Range(0.0f, 1.0f) >= 0.5f)
				{
					clip = audienceSuccessLastCanBase;
				}
				else
				{
					clip = audienceSuccessBase;
				}
				
				float volume = UnityEngine.Random.Range(0.7f, 1.0f);
				audio.PlayOneShot(clip, volume);
			}
		}
		else if(balls == 3)
		{
			Achievements.instance.reportAchievement("CK3_TB1");
		}
	}
	
	/// <summary>
	/// Deferred through invokeAfterPause if the game is paused. Classic mode moves straight to the
	/// next level without pausing; other modes pause, blur and show the success menu.
	/// </summary>
	void LevelComplete()
	{
		if(!paused)
		{
			if(gameMode != GameMode.Classic)
			{
				Pause(true);
				CameraControl.instance.StartBlur(1.0f);
			}
		
			isFinished = true;
			
			if(gameMode == GameMode.Classic)
			{
				// endlessLevel cycles 0 through 19, then wraps to 0.
				endlessLevel++;
				if(endlessLevel >= 20)
					endlessLevel = 0;
				
				MenuManager.instance.SkipLevel();
			}
			else
			{
				MenuManager.instance.SwitchToMenu(guiSuccess);
			}
		}
		else
		{
			invokeAfterPause = "LevelComplete";
		}
	}
	
	/// <summary>
	/// cans is the last frame's count of standing required cans: exactly 1 plays the near-miss cue,
	/// no cans knocked all level plays the missed cue, and anything else plays the generic failure
	/// cue.
	/// </summary>
	void PlayFailedSfx()
	{
		if(cans == 1)
		{
			PlayAudience(audienceThrowFailedBase, audienceThrowFailedAudio);
			Achievements.instance.reportAchievement("CK3_G4");
		}
		else if(levelCansKnocked <= 0)
		{
			PlayAudience(audienceFailedMissedBase, audienceFailedMissedAudio);
		}
		else
		{
			PlayAudience(audienceFailedBase, audienceFailedAudio);
		}
	}

	void LevelFailed()
	{
		if(!paused)
		{
			Pause(true);
			CameraControl.instance.StartBlur(1.0f);

			isFinished = true;

			// World 0, level 4 gives the checkpoint "Level_1_05_failed".
			string levelName = "Level_" + (GameSettings.instance.selectedWorld + 1) + "_" + (GameSettings.instance.selectedLevel + 1).ToString("d2");
			TestFlightUnity.PassCheckpoint(levelName + "_failed");

			if(gameMode == GameMode.Classic)
			{
				MenuManager.instance.SwitchToMenu(guiClassic);
			}
			else
			{
				MenuManager.instance.SwitchToMenu(guiFailed);
			}
		}
		else
		{
			invokeAfterPause = "LevelFailed";
		}
	}

	/// <summary>
	/// Runs once the level has loaded: it clears the loading flags, captures level particles and
	/// starts timing. Classic mode spawns balls immediately; other modes may show a tutorial first,
	/// and balls spawn only if that leaves the game unpaused.
	/// </summary>
	public void LevelStart()
	{
		if(gameMode == GameMode.Classic)
		{
			MenuManager.instance.guiCamera.camera.depth = 15;
		}
		else if(gameMode == GameMode.Singleplayer
			&& GameSettings.instance.selectedLevel == 0 && GameSettings.instance.selectedWorld == 0)
		{
			arrowTimer = 4;
		}

		LightManager.instance.Play();
		if(GameSettings.instance.isNewGame)
		{
			GameSettings.instance.isNewGame = false;
			PlayAudience(audienceStartGameBase, audienceStartGameAudio);
		}
		
		GameObject bkg = GameObject.Find("/Level/BKG");
		if(bkg)
		{
			levelParticleEmitters = bkg.GetComponentsInChildren<ParticleEmitter>();	
			levelParticleSystems = bkg.GetComponentsInChildren<ParticleSystem>();
		}
		
		realStartTime = Time.realtimeSinceStartup;
        gameStartTime = Time.time;
		isRestarting = false;
		isLoading = false;
		if(gameMode == GameMode.Classic)
		{
			CreateBalls();
			MenuManager.instance.SwitchToMenu(MenuManager.instance.mainMenu);
		}
		else
		{
			// An already-paused state only has its flag cleared here, without spawning balls.
			if(IsPaused())
			{
				paused = false;
			}
			else
			{
				if(GameSettings.instance.enableTutorials && levelConfig.showTurorial)
				{
					GuiTutorial guiTutorial = this.guiTutorial.gameObject.GetComponent<GuiTutorial>();
					if(guiTutorial.SelectTutorial(levelConfig.tutorialTextureName))
					{
						Pause(true);
						MenuManager.instance.SwitchToMenu(this.guiTutorial);
					}
				}
				if(!IsPaused())
				{
					CreateBalls();
					if(MenuManager.instance.currentMenu != MenuManager.instance.mainMenu)
					{
						MenuManager.instance.SwitchToMenu(MenuManager.instance.mainMenu);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds only the play time that falls between 02:00 and 05:00 local time. Each session counts
	/// at most 60 s. Ending at 02:00:30 after 60 s gives 7230 minus max(7170, 7200), which is 30 s.
	/// </summary>
	public void LevelEnd()
	{
		float playTime = Mathf.Clamp((float)(Time.realtimeSinceStartup - realStartTime), 0, 60);
		float currentTime = DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
		realStartTime = Time.realtimeSinceStartup;

		float minTime = 2 * 3600;
		float maxTime = 5 * 3600;
		float modifTime = Mathf.Clamp(currentTime - playTime, minTime, maxTime);
		float currentDataTime = Mathf.Clamp(currentTime, minTime, maxTime);

		playTime = currentDataTime - modifTime;

		if(playTime > 0)
		{
			// The total builds up in SecurePrefs until it reaches 3600 s, and the achievement is
			// reported when it first crosses that mark.
			float savedTime = SecurePrefs.GetFloat("AchNightShow", 0.0f);
			if(savedTime < 60 * 60)
			{
				savedTime += playTime;
				print ("TOTAL TIME: " + savedTime);
				SecurePrefs.SetFloat("AchNightShow", savedTime);
				if(savedTime >= 60 * 60)
				{
					Achievements.instance.reportAchievement("CK3_NM1");
				}
			}
		}
	}

	public void ResetEndlessLoop()
	{
		endlessLoopTimer = GameSettings.instance.GetWorldEndlessTimeLimit();
		if(endlessLoop > 0)
		{
			int world = GameSettings.instance.selectedWorld + 1;
			// The loop number is shown one-based with two digits, so endlessLoop 1 gives "_02".
			TestFlightUnity.PassCheckpoint("Endless_loop_" + world + "_" + ((endlessLoop + 1)).ToString("d2"));
		}
	}
	
	public void RestartLevel(bool restart)
	{
		if(gameMode == GameMode.Classic)
		{
			// A restart starts a new Classic run: the best score is saved, the menu object is
			// destroyed, and the multiplier, timer, 5 balls and score are reset.
			if(restart)
			{
				endlessLevel = 0;
				GameSettings.instance.isNewGame = true;
				if(cansClassic > GameSettings.instance.GetScoreClassic())
				{
					GameSettings.instance.SetScoreClassic(cansClassic);
					GameSettings.instance.Save(cansClassic);
				}
				newRecordDisplayed = false;
				//Destroy old Singleton
				Destroy(MenuManager.instance.gameObject);
				newScoreMultiplier = scoreMultiplier = 1;
				endlessLoop = 0;
				endlessLoopTimer = GameSettings.instance.GetWorldEndlessTimeLimit();
				endlessMaxMultiplierLevels = 0;
				balls = 5;
				cansClassic = 0;
			}
			else
			{
				// Continuing applies the staged multiplier, resets the max-multiplier streak below
				// 9 and grants one extra ball.
				scoreMultiplier = newScoreMultiplier;
				if(scoreMultiplier == 9)
				{
					Achievements.instance.reportAchievement("CK3_EM1");
				}
				if(scoreMultiplier < 9) 
				{
					endlessMaxMultiplierLevels = 0;
				}
				if(scoreMultiplier > 1)
				{
					int world = GameSettings.instance.selectedWorld + 1;
					TestFlightUnity.PassCheckpoint("Endless_" + world + "_" + scoreMultiplier);
				}
				balls++;
			}
		}
		else
		{
			//Destroy old Singleton
			Destroy(MenuManager.instance.gameObject);
		}
		
		// isLoading is set before CleanupLevel so that UnregisterObject ignores objects destroyed
		// during the reload.
		isLoading = true;
		toxicKnocked = false;
		isRestarting = restart;
		LevelSpawner.instance.CleanupLevel();
		ballSpawnPoint.Clear();
		Cleanup();
		CameraControl.instance.DisableBlur();
		ShowPlates();
		ShowBkgParticles();
		// This follows Cleanup, which cleared isFinished and invokeAfterPause; otherwise
		// Pause(false) would return early or replay a stale result.
		Pause(false);
		powershots = 0;
		pauseStartTime = 0;
		pauseTime = 0;
		LevelSpawner.instance.LoadLevel();
	}

	/// <summary>
	/// Freezes both live and removed objects once, however often it is called.
	/// </summary>
	public void FreezeObjects()
	{
		if(!freezed)
		{
			freezed = true;
			foreach(DynamicObject obj in objects)
			{
				if(obj)
				{
					obj.Freeze();
				}
			}
			foreach(DynamicObject obj in unregisteredObjects)
			{
				if(obj)
				{
					obj.Freeze();
				}
			}
		}
	}

	public void UnfreezeObjects()
	{
		if(freezed)
		{
			freezed = false;
			foreach(DynamicObject obj in objects)
			{
				if(obj)
				{
					obj.Unfreeze();
				}
			}
			foreach(DynamicObject obj in unregisteredObjects)
			{
				if(obj)
				{
					obj.Unfreeze();
				}
			}
		}
	}
	
	public void Pause(bool pause)
	{
		Pause(pause, false);
	}
	
	/// <summary>
	/// Unpausing is refused after the level finishes, so result menus stay paused. Only a real
	/// state change does anything; freeze_only skips the blur on pause and the deferred result on
	/// resume.
	/// </summary>
	public void Pause(bool pause, bool freeze_only)
	{
		if(!pause && isFinished)
			return;
		
		if(paused != pause)
		{
			paused = pause;
			LevelSpawner.instance.PauseParticles(paused);
			if(paused)
			{
				pauseStartTime = Time.time;
				FreezeObjects();
				if(QualityManager.selected.backgroundParticles)
				{
					if(particleEmitters != null)
					{
						foreach(ParticleEmitter emitter in particleEmitters)
						{
							if(emitter)
							{
								emitter.enabled = false;
							}
						}
					}
					if(particleSystems != null)
					{
						foreach(ParticleSystem system in particleSystems)
						{
							if(system)
							{
								system.Pause();
							}
						}
					}
					
					if(levelParticleEmitters != null)
					{
						foreach(ParticleEmitter emitter in levelParticleEmitters)
						{
							if(emitter)
							{
								emitter.enabled = false;
							}
						}
					}
					if(levelParticleSystems != null)
					{
						foreach(ParticleSystem system in levelParticleSystems)
						{
							if(system)
							{
								system.Pause();
							}
						}
					}
				}
				if(!freeze_only)
				{
					CameraControl.instance.StartBlur(2.5f);
				}
			}
			else
			{
				// Time.time keeps running while paused because Update leaves timeScale at 1, so
				// this difference is the real pause length.
				pauseTime += Time.time - pauseStartTime;
				UnfreezeObjects();
				if(QualityManager.selected.backgroundParticles)
				{
					if(particleEmitters != null)
					{
						foreach(ParticleEmitter emitter in particleEmitters)
						{
							if(emitter)
							{
								emitter.enabled = true;
							}
						}
					}
					if(particleSystems != null)
					{
						foreach(ParticleSystem system in particleSystems)
						{
							if(system)
							{
								system.Play();
							}
						}
					}
					
					if(levelParticleEmitters != null)
					{
						foreach(ParticleEmitter emitter in levelParticleEmitters)
						{
							if(emitter)
							{
								emitter.enabled = true;
							}
						}
					}
					if(levelParticleSystems != null)
					{
						foreach(ParticleSystem system in levelParticleSystems)
						{
							if(system)
							{
								system.Play();
							}
						}
					}
				}
				if(!freeze_only)
				{
					if(invokeAfterPause.Length > 0)
					{
						Invoke(invokeAfterPause, 0.5f);
						invokeAfterPause = string.Empty;
					}
				}
			}
		}
	}
	
	public float PauseTime()
    {
        return pauseTime;
    }
	
	/// <summary>
	/// Scaled seconds since the level started, minus the time spent paused.
	/// </summary>
	public float GameTime()
	{
		return Time.time - gameStartTime - pauseTime;
	}
	
	public float GameEndTime()
	{
		return gameEndTime;
	}
	
	public bool IsPaused()
	{
		return paused;
	}
	
	public void PlayCanCollisionSfx(AudioSource audio_source)
	{
		if(audio_source)
			canCollisionAudio.PlayRandom(audio_source);
	}
	
	public void PlayCanDestroySfx(Vector3 position)
	{
		canCollisionAudio.PlayClipAtPoint(position);
	}
	
	public void PlayCanHitSfx(Vector3 position)
	{
		// The first can hit removes the tutorial arrow for the rest of the scene.
		if(tutorialThrowArrow)
		{
			arrowTimer = -1;
			tutorialThrowArrow = null;
		}
		canHitAudio.PlayClipAtPoint(position);
	}
	
	public void PlayBallCollisionSfx(Vector3 position)
	{
		ballHitAudio.PlayClipAtPoint(position);
	
		LevelSpawner.instance.SpawnObject(ballHitFx, position, Quaternion.identity);
	}
	
	public void PlayBallThrowSfx(Vector3 position)
	{
		ballThrowAudio.PlayClipAtPoint(position);
	}

	public void PlayThrowFailed()
	{
		PlayAudience(audienceThrowFailedBase, audienceThrowFailedAudio);
	}

	public void PlaySuccess()
	{
		PlayAudience(audienceSuccessBase, audienceSuccessAudio);
	}

	public void PlaySuccessStars()
	{
		PlayAudience(audienceSuccessLastCanBase, audienceSuccessLastCanAudio);
	}

	/// <summary>
	/// The base clip plays on the main source at a random volume from 0.7 to 1, and the add-on
	/// plays a random clip on the child source.
	/// </summary>
	public void PlayAudience(AudioClip audio_base, CustomAudioSourceData audio_addon)
	{
		if(audio_base)
		{
			float volume = UnityEngine.Random.Range(0.7f, 1.0f);
            base.audio.PlayOneShot(audio_base, volume);
		}

        if(audio_addon != null)
        {
            audio_addon.PlayRandom(audienceAudioSource.audio);
        }
    }
	
	/// <summary>
	/// Stores any unlock results in PlayerPrefs, writing the endless index plus one, and returns
	/// true when there is something to announce.
	/// </summary>
	public bool CheckUnlocked() {
        unlockedWorld = GameSettings.instance.CheckWorldUnlocked();
		unlockedEndless = GameSettings.instance.CheckEndlessUnlocked();
        unlockedComingSoon = GameSettings.instance.selectedWorld >= GameSettings.instance.commingSoonWorld;
		if(unlockedWorld > 0)
		{
			PlayerPrefs.SetInt("UnlockWorld", unlockedWorld);
		}
		if(unlockedEndless >= 0)
		{
			PlayerPrefs.SetInt("UnlockEndless", unlockedEndless + 1);
		}
		return (unlockedWorld > 0) || (unlockedEndless >= 0) || unlockedComingSoon;
	}
	
	/// <summary>
	/// Spawns active copies of the plate templates only when quality settings allow background
	/// plates.
	/// </summary>
	void ShowPlates()
	{
		if(QualityManager.selected.backgroundPlates)
		{
			foreach(GameObject plate in plates)
			{
				if(plate)
				{
					GameObject go = LevelSpawner.instance.SpawnObject(plate, plate.transform.position, plate.transform.rotation);
					go.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// When quality settings turn background particles off, every captured emitter and system
	/// object is deactivated.
	/// </summary>
	void ShowBkgParticles()
	{
		if(!QualityManager.selected.backgroundParticles)
		{
			if(particleEmitters != null)
			{
				foreach(ParticleEmitter emitter in particleEmitters)
				{
					if(emitter)
					{
						emitter.gameObject.SetActive(false);
					}
				}
			}
			if(particleSystems != null)
			{
				foreach(ParticleSystem system in particleSystems)
				{
					if(system)
					{
						system.gameObject.SetActive(false);
					}
				}
			}
			
			if(levelParticleEmitters != null)
			{
				foreach(ParticleEmitter emitter in levelParticleEmitters)
				{
					if(emitter)
					{
						emitter.gameObject.SetActive(false);
					}
				}
			}
			if(levelParticleSystems != null)
			{
				foreach(ParticleSystem system in levelParticleSystems)
				{
					if(system)
					{
						system.gameObject.SetActive(false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps only objects marked neverUnregister and resets per-level counters, flags, timers and
	/// physics step. CancelInvoke drops any pending completion or result call.
	/// </summary>
	public void Cleanup()
	{
		List<DynamicObject> new_objects = new List<DynamicObject>();
		foreach(DynamicObject go in objects)
		{
			if(go.neverUnregister)
			{
				new_objects.Add(go);
			}
		}
		objects.Clear();
		unregisteredObjects.Clear();
		activeBulletTimes.Clear();
		objects = new_objects;
		
		Time.timeScale = 1;
		if(gameMode != GameMode.Classic)
		{
			// Classic mode carries its ball count from level to level, so only other modes go back
			// to 3.
			balls = 3;
		}
		showStats = false;
		isFinished = false;
		isComplete = false;
		isStrike = false;
		isBooletTime = false;

		scoreCurrent = scoreTarget = 0;

		intenseUpdate = false;
		Time.fixedDeltaTime = QualityManager.selected.fixedDeltaTime;

		ballsLevel = -1;
		ballsThrown = 0;
		timeOut = 0;
		
		gameStartTime = Time.time;
        gameEndTime = -1;

		invokeAfterPause = string.Empty;
		
		prevRealtime = Time.realtimeSinceStartup;
		realtimeDelta = 0;

		//invoke cleanup
		scoreCurrent = 0;
		scoreTarget = 0;
		cansNo = 0;
		levelCansKnocked = 0;
		powershots = 0;

		CancelInvoke();
	}
	
	/// <summary>
	/// Editor action that records the positions of the tagged balls as the start positions.
	/// </summary>
	[ContextMenu("Save Balls Positions")]
	void SaveBallsPositions()
	{
		GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
		startBallPositions = new Vector3[balls.Length];
		for(int i=0; i<balls.Length; i++)
		{
			startBallPositions[i] = balls[i].transform.position;
		}
	}
	
	/// <summary>
	/// Numbers 1 to 5 map to "CK3_ScoreClassic" plus the number; higher numbers map to
	/// "CK3_ScoreWorld" plus (num - 5), so 7 gives "CK3_ScoreWorld2".
	/// </summary>
	public static string GetBoardName(int num)
	{
		string result;
		if(num > 5)
		{
			result = "CK3_ScoreWorld" + (num - 5);
		}
		else
		{
			result = "CK3_ScoreClassic" + num;
		}
		return result;
	}
}
