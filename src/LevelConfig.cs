/*
 * Holds per-level settings (star thresholds, lighting, time limit, tutorial) and registers itself
 * with the singleplayer game status when that status exists, in Awake and again in Start if no
 * config is registered by then.
 */
using UnityEngine;

public class LevelConfig : MonoBehaviour
{
	public int starScore1;
	public int starScore2;
	public int starScore3;
	
	public LightSetupType lightSetupType;
	public LightConfig customLightConfig;
	
	public float timeLimit = 20;
	public int speedyScore = 500;
	
	public string tutorialTextureName;
	public GameObject tutorialPrefab;
	[HideInInspector]
	public bool showTurorial = false;
	public float lightAnimScale = 1.0f;
			
	void Awake ()
	{
		if (GameStatusSingleplayer.instance)
			GameStatusSingleplayer.instance.levelConfig = this;
			
		showTurorial = false;
		// A tutorial is shown only when a texture name is set and the level is not being
		// restarted.
		if (tutorialTextureName.Length>0 && !GameStatusSingleplayer.isRestarting)
		{
			showTurorial = true;
		}
	}
	
	void Start ()
	{
		if (GameStatusSingleplayer.instance && !GameStatusSingleplayer.instance.levelConfig)
			GameStatusSingleplayer.instance.levelConfig = this;
	}
		
	/// <summary>
	/// Thresholds are checked from highest down and the first one met wins: with 100/200/300, a
	/// score of 250 gives 2 and 50 gives 0.
	/// </summary>
	public int CheckStars (int score)
	{
		if (score >= starScore3)
			return 3;
		
		if (score >= starScore2)
			return 2;

		if (score >= starScore1)                   
			return 1;			
		
		return 0;
	}	
}
