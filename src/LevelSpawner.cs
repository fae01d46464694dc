/*
 * Loads a level scene on top of the current one and acts as the parent of objects spawned into it.
 * LoadLevel turns the saved selection into a scene name, either from a custom classic list or as a
 * prefix plus a two-digit number, updates endless-mode counters and achievements, then starts the
 * LoadLevelC coroutine. That coroutine loads the GUI scene if no menu manager exists, hands tagged
 * menu objects to the game status, loads the light animation and the level, and fades in before
 * LevelStart. Particles of spawned objects are tracked so PauseParticles can stop and resume them,
 * and CleanupLevel clears both lists and destroys all children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Extensions;

public class LevelSpawner : MonoBehaviour
{
	public CameraFX cameraFX;
	public GameObject trashCan;
				
    /// <summary>
    /// Set in Awake, so the most recently woken spawner holds it.
    /// </summary>
    public static LevelSpawner instance;
    /// <summary>
    /// Filled only by UpdateParticleList, so only particles on objects created through SpawnObject
    /// are paused.
    /// </summary>
    private List<ParticleSystem> particleSystems;
    private List<ParticleEmitter> particleEmitters;

    void Awake()
    {
		instance = this;
		
		// Spawned objects become children of this transform, so with an identity transform their
		// local and world coordinates match.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		particleSystems = new List<ParticleSystem>();
		particleEmitters = new List<ParticleEmitter>();
    }
       
	void Start ()
	{
		// Requires an object tagged cameraFX to exist when Start runs.
		GameObject cameraFXobj = GameObject.FindGameObjectWithTag ("cameraFX");
		cameraFX = cameraFXobj.GetComponent<CameraFX>();
	
        LoadLevel();
	}
	   
    public void LoadLevel () 
    {   
    	// Saved selections are zero-based, so adding 1 gives one-based numbers: a stored
    	// selectedLevel of 4 becomes level 5.
    	int world = PlayerPrefs.GetInt("selectedWorld", 0) + 1;
    	int level = PlayerPrefs.GetInt("selectedLevel", 0) + 1;
    	if (world < 1)
    		world = 1;
    	
		//achievement 3.2 (endless mode x10)
    	if (GameStatusSingleplayer.gameMode == GameMode.Classic
    		&& GameStatusSingleplayer.instance.newScoreMultiplier == 9)
    	{
    		// Counts loads in classic mode while the multiplier is 9; the achievement is reported
    		// only when the counter equals exactly 10.
    		GameStatusSingleplayer.instance.endlessMaxMultiplierLevels++;
    		if (GameStatusSingleplayer.instance.endlessMaxMultiplierLevels == 10)
    		{
				Achievements.instance.reportAchievement ("CK3_EM2");	
			}
    	}    
    	
    	string levelName;
	    if (GameStatusSingleplayer.gameMode == GameMode.Classic
	    	&& GameSettings.instance.customClassicLevels)
	    {
	    	string[] customLevels = GameSettings.instance.GetCustomClassicLevels();
	    	// Past the end of the custom list the loop wraps: with 3 custom levels and level 4,
	    	// idx 3 is out of range, so the loop counters are checked for achievements, reset, and
	    	// idx becomes 0.
	    	int idx = level-1;
	    	if (idx >= customLevels.Length)
	    	{
	    		GameStatusSingleplayer.instance.endlessLoop++;
    			if (GameStatusSingleplayer.instance.endlessLoop == 2)
    			{
					Achievements.instance.reportAchievement ("CK3_EL1");	
				}
				if (GameStatusSingleplayer.instance.endlessLoopTimer > 0.0f)
				{
					Achievements.instance.reportAchievement ("CK3_ER1");	
				}
    			
	    		GameStatusSingleplayer.instance.ResetEndlessLoop();
    			idx = 0;    			
    			// Keeps the stored selection in step with the wrap back to the first entry.
    			GameSettings.instance.selectedLevel = 0;
	    	}
	    	levelName = customLevels[idx];
	    }
	    else
	    {
	    	string levelNamePrefix = GameSettings.instance.GetLevelNamePrefix(GameSettings.instance.selectedWorld);
    		// The number is zero-padded to two digits, so prefix P and level 5 give P_05.
    		levelName = string.Format("{0}_{1:d2}", levelNamePrefix, level);
    	}
    		
    	//zaliczenie checkpointow
    	if (GameStatusSingleplayer.gameMode == GameMode.Tutorial) //tutorial
    	{
			// Each tutorial launch passes a checkpoint numbered 1x to 5x; the count is kept per
			// level name in PlayerPrefs, so from the sixth launch on none is passed.
			int launchCnt = PlayerPrefs.GetInt("Launch_"+levelName, 0);
			if (launchCnt < 5) //najwyzej 5 checkpointow
			{
				launchCnt ++;
				PlayerPrefs.SetInt("Launch_"+levelName, launchCnt);
				TestFlightUnity.PassCheckpoint(levelName+"_"+(launchCnt)+"x"); 
			}
        }
        
    	StartCoroutine("LoadLevelC", levelName);
    }
	
	private IEnumerator LoadLevelC(string level_name)
    {
    	// A GUI that RestartLevel destroyed is gone only at the end of this frame.
    	yield return 0;
    	//load gui
    	if (MenuManager.instance == null)
    	{
	        // The GUI scene is loaded only when no menu manager exists; the extra frame afterwards
	        // comes before MenuManager.instance is read.
	        yield return Application.LoadLevelAdditiveAsync("GUI");
	        yield return 0;
	   
	    	// Menu screens are routed to the game status by tag; objects with none of the four
	    	// tags are ignored, and if a tag repeats, the last object found wins.
	    	MenuObject[] menuObjects = MenuManager.instance.gameObject.GetComponentsInChildren<MenuObject>();
	    	
	    	foreach (MenuObject obj in menuObjects)
	    	{   		
	    		if (obj.CompareTag("success"))
	    		{
	    			GameStatusSingleplayer.instance.guiSuccess = obj;
	    		}
	    		else if (obj.CompareTag("failed"))
	    		{
	    			GameStatusSingleplayer.instance.guiFailed = obj;
	    		}
	    		else if (obj.CompareTag("classic"))
	    		{
	    			GameStatusSingleplayer.instance.guiClassic = obj;
	    		}
	    		else if (obj.CompareTag("tutorial"))
	    		{
	    			GameStatusSingleplayer.instance.guiTutorial = obj;
	    		}    	
	    	}
	   
	    	GameStatusSingleplayer.instance.scoreText = MenuManager.instance.scoreText;
	    	GameStatusSingleplayer.instance.scoreTextGlow = MenuManager.instance.scoreTextGlow;
	
       	}
       	else
       	{
	        yield return 0;
       	}

		// Classic mode picks the light animation by the endless level count, other modes by the
		// selected level.
		if (GameStatusSingleplayer.gameMode == GameMode.Classic)
		{
	        LightManager.instance.LoadLightAnim(GameStatusSingleplayer.endlessLevel);
	    }
	    else
	    {
	    	LightManager.instance.LoadLightAnim(GameSettings.instance.selectedLevel);
	    }
	    	        
	
	    // Loaded additively so the GUI and this spawner stay; the level's LevelConfig registers
	    // itself in Awake, which the tutorial check below reads.
	    yield return Application.LoadLevelAdditiveAsync(level_name);
		yield return 0;
	
	   //Start with tutorial
		if ( GameStatusSingleplayer.gameMode == GameMode.Tutorial && GameSettings.instance.enableTutorials
	   		 && GameStatusSingleplayer.instance.levelConfig.showTurorial )
		{
	   		// The tutorial opens with the camera blurred and objects frozen.
	   		CameraControl.instance.StartBlur();
	   		GameStatusSingleplayer.instance.FreezeObjects();
	   		yield return 0; 
		}
		
	   if (Loading.instance != null)
	   {	
	   		// A loading screen, if present, is told the level is ready.
	   		Loading.instance.LevelLoaded();
	   }
	   
		// LevelStart is handed to the fade from black as its callback.
		cameraFX.FadeIn_Color(new Callback(GameStatusSingleplayer.instance.LevelStart), Color.black);	
		yield return 0;
	
	}
	
	
	public void CleanupLevel ()
	{
		// Find returns a single object, so only one object named Level is destroyed per call.
		GameObject go = GameObject.Find ("Level");
		Destroy (go);
		
		particleSystems.Clear();
		particleEmitters.Clear();

	   	// The hierarchy is deactivated before its children are destroyed, since Destroy completes
	   	// only at the end of the frame; the root is reactivated afterwards so it can spawn again.
	   	gameObject.ActivateRecursively(false);
	   	 
	   //delete all children
	   foreach (Transform child in transform) 
	   {
	   		if (child.gameObject)
	       	Destroy (child.gameObject);
	   }
	   
	   gameObject.active = true;
	}
	
	/// <summary>
	/// Parenting to the spawner lets CleanupLevel remove the object, and its particles are
	/// registered for pausing.
	/// </summary>
	public GameObject SpawnObject(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		UpdateParticleList(go);
		return go;
	}
	
	public GameObject SpawnObject(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		GameObject go = (GameObject)Instantiate(prefab, pos, rot);
		go.transform.parent = transform;
		UpdateParticleList(go);
		return go;
	}
	
	/// <summary>
	/// Collects particles on the object and all its children; no duplicate check is made, so an
	/// object passed twice is listed twice.
	/// </summary>
	private void UpdateParticleList (GameObject go)
	{
		ParticleSystem[] systems = go.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in systems)
		{
			particleSystems.Add(ps);
		}
		
		ParticleEmitter[] emitters = go.GetComponentsInChildren<ParticleEmitter>();
		foreach (ParticleEmitter pe in emitters)
		{
			particleEmitters.Add(pe);
		}		
	}
	
	/// <summary>
	/// Entries whose objects were destroyed fail the Unity null check and are skipped, not removed.
	/// </summary>
	public void PauseParticles (bool pause)
	{
		foreach (ParticleSystem ps in particleSystems)
		{
			if (ps)
			{
				if (pause) ps.Pause();
				else ps.Play();
			}			
		}		
		
		// Legacy emitters are disabled rather than paused.
		foreach (ParticleEmitter pe in particleEmitters)
		{
			if (pe)
				pe.enabled = !pause;
		}		
	}
	
}
