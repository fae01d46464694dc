/*
 * Runs the level-complete panel. When it fades in, it computes the final score and bonuses once,
 * saves any new best, and then reveals the result as a timed chain of Invoke calls. OnFadeIn
 * schedules StartSequence, which schedules ShowStats, which enters SwitchState. SwitchState
 * re-invokes itself every switchStateTime, moving levelSuccessState to the next enum value and
 * adding each part to targetScore. Update shares totalScore, targetScore and addScore with
 * SwitchState and counts the displayed total up toward the target. The first score step also
 * starts the UpdateStars chain, which lights one star per showStarDeltaTime and then shows the
 * perfect and hiscore icons.
 */
using UnityEngine;

public class GuiSuccess : MonoBehaviour
{
	public CustomTextMesh totalScoreText;
	public CustomTextMesh hiscoreText;
	public GameObject perfectIcon;
	public GameObject hiscoreIcon;
	public CustomTextMesh ballsBonusText;		
	public CustomTextMesh timeBonusText;		
	public CustomTextMesh levelScoreText;
	public CustomTextMesh levelNumberText;	
	public GuiStar[] stars;
	public AudioClip[] audioStars;
	public AudioClip audioFinish;
	public AudioClip audioPerfect;
	
	public AudioClip audioNewHiscore;	
	private CustomAudioSource audioClick;
	
	public Animation slideAnimation;
	public Animation slideNaviAnimation;
	public Animation slideCommunityAnimation;
	public Rigidbody mainPlateBody;
	
	public float scoreForce;
	public float starsForce;
	public float hiscoreForce;
	
	public float communityDelay = 0.45f;
	public float statsDelay = 0.45f;
	public float switchStateTime = 0.3f;
	public float showStarDeltaTime = 0.4f;
	
	LevelSuccessState levelSuccessState;
	
	/// <summary>
	/// totalScore is the animated value on screen, targetScore is the sum of the parts revealed so
	/// far, addScore is the amount counted per switchStateTime, and currentScore is the part just
	/// revealed.
	/// </summary>
	float totalScore, targetScore, addScore, currentScore;
	
	int timeBonus, ballsBonus, levelScore;
		
	bool showStats;
	
	int activeStars, totalStars;
	int hiscore;

	
	/// <summary>
	/// Set by RecalcScore from CheckUnlocked; being static, it can be read without a reference to
	/// this panel.
	/// </summary>
	[HideInInspector]
	public static bool unlocked;

	void Awake()
	{	
		showStats = false;
		unlocked = false;
		hiscore = 0;
		
		audioClick = gameObject.GetComponent<CustomAudioSource>();
		for(int i=0;i<audioStars.Length;i++)
			AudioManager.LoadSFX(ref audioStars[i]);
		
		AudioManager.LoadSFX(ref audioFinish);		
		AudioManager.LoadSFX(ref audioPerfect);		
		AudioManager.LoadSFX(ref audioNewHiscore);				
	}
	
	void Update()
	{		
		if(showStats)
		{
			// The counter rises by addScore every switchStateTime seconds, so each step takes
			// about that long at any frame rate; e.g. addScore 1500 with switchStateTime 0.3
			// counts 5000 points per second.
			totalScore += addScore * (Time.deltaTime/switchStateTime);
			if(totalScore >= targetScore)
			{
				totalScore = targetScore;
				// Counting stops for good only after the Finish state; earlier states keep
				// showStats on so the next step can resume it.
				if(levelSuccessState == LevelSuccessState.Finish)
					showStats = false;
				audio.loop = false;
			}
			else if(!audio.isPlaying && audioClick != null && totalScore > 0)
			{
				audio.loop = true;
				audioClick.Play();					
			}
				
			// Negative totals show as 0, and fractional values round up.
			totalScoreText.text = Mathf.Ceil(Mathf.Max(totalScore,0)).ToString();
		}
		else
		{
			if(audio.loop)
				audio.loop = false;
		}
	}
		
	void OnFadeIn()
	{
		slideAnimation.gameObject.SetActive(true);
		MenuManager.instance.EnableInput(false);
		
		ShowCommunity();
		
		// This is read before RecalcScore, which may store a better score, so hiscore still holds
		// the previous best for the comparison in UpdateStars.
		hiscore = GameSettings.instance.GetLevelScore();
				
		RecalcScore();
		
		foreach(GuiStar star in stars)
			star.Toggle(false);
		
		showStats = false;
		
		totalScoreText.text = "0";
		perfectIcon.SetActiveRecursively(false);
		hiscoreIcon.SetActiveRecursively(false);
		
		// The three score rows start hidden, and each one is shown by its own SwitchState step.
		ballsBonusText.transform.parent.gameObject.SetActiveRecursively(false);
		timeBonusText.transform.parent.gameObject.SetActiveRecursively(false);
		levelScoreText.transform.parent.gameObject.SetActiveRecursively(false);
			
		// None is the state before the first step; each SwitchState call increments it.
		levelSuccessState = LevelSuccessState.None;		
		
		if(GameSettings.instance)
		{
			GameSettings.instance.UnlockLevel();
			GameSettings.instance.Save(GameSettings.instance.GetCurrentWorldScore());
			
			var world_index = GameSettings.instance.selectedWorld;
			var level_index = GameSettings.instance.selectedLevel + 1;
			levelNumberText.text = string.Format(GameSettings.instance.worlds[world_index].levelNum + "-" + level_index.ToString());
		}
		
		Invoke("StartSequence", 0.3f);
	}
	
	void ShowCommunity()
	{
		slideCommunityAnimation.transform.parent.gameObject.SetActive(true);
	}
	
	void StartSequence()
	{
		if(slideAnimation)
		{
			slideAnimation.Play();
		}
		if (slideNaviAnimation)
		{
			slideNaviAnimation.Play();
		}
		Invoke("ShowStats", statsDelay);
	}
	
	void EndSequence()
	{
		levelSuccessState = LevelSuccessState.Finish;

		if (slideAnimation)
		{
			slideAnimation.Play("Slide_Success_out");
		}
		
		if(slideCommunityAnimation)
		{
			if(slideCommunityAnimation.transform.position.y <= 10)
				slideCommunityAnimation.Play("Slide_Community_out");
		}
	}
	
	/// <summary>
	/// Each call lights one more star, with the shown stars capped at three, and reschedules itself
	/// until activeStars reaches totalStars. With the fallback of 4 stars, the fourth call lights
	/// three stars again and repeats the third sound.
	/// </summary>
	void UpdateStars()
	{
		if(activeStars < totalStars)
		{
			activeStars++;
			
			int active_stars = Mathf.Clamp(activeStars, 0, 3);
			
			for(int i=0;i<active_stars;i++)
				stars[i].Toggle(true, mainPlateBody, Vector3.forward * starsForce);
			
			for(int i=active_stars;i<3;i++)
				stars[i].Toggle(false);
			
			// activeStars is at least 1 here, so the index runs from 0 to 2.
			AudioSource.PlayClipAtPoint(audioStars[active_stars-1], Vector3.zero);
			Invoke("UpdateStars", showStarDeltaTime);
		}
		else
		{
			// This runs once, on the call after the last star. The hiscore check compares the
			// counter's value at that moment with the best read in OnFadeIn.
			if(timeBonus >= GameStatusSingleplayer.instance.levelConfig.speedyScore)
				Invoke("SpeedyGonzalesBonus", 0.2f);
				
			if(totalScore > hiscore && !hiscoreIcon.active)
				NewHiscore();
		}
	}
	
	/// <summary>
	/// Shows perfectIcon with its sound; UpdateStars schedules this when the time bonus meets the
	/// level's speedy threshold.
	/// </summary>
	void SpeedyGonzalesBonus()
	{
		perfectIcon.SetActiveRecursively(true);
		AudioSource.PlayClipAtPoint(audioPerfect, Vector3.zero);
	}
	
	void ShowStats()
	{
		SwitchState();
	}

	void SwitchStateSound()
	{
		AudioSource.PlayClipAtPoint(audioFinish, Vector3.zero);
	}
	
	/// <summary>
	/// Each call moves to the next state unless already at Finish, sets currentScore to the part
	/// revealed and addScore to the count amount, and reschedules itself until Finish.
	/// </summary>
	void SwitchState()
	{		
		if(levelSuccessState != LevelSuccessState.Finish)
			levelSuccessState = levelSuccessState + 1;
				
		switch(levelSuccessState)
		{
			// The fallback values (2000 here, 1000 in RecalcScore) are used only when there is no
			// singleplayer game instance.
			case LevelSuccessState.LevelScore:
				SwitchStateSound();
				if(GameStatusSingleplayer.instance)
					currentScore = levelScore;
				else
					currentScore = 2000;
				
				levelScoreText.text = currentScore.ToString();
				levelScoreText.transform.parent.gameObject.SetActiveRecursively(true);
				mainPlateBody.AddForceAtPosition(Vector3.forward * scoreForce, levelScoreText.transform.parent.position);
				addScore = currentScore;
				// The star chain starts only once, with the first score step.
				Invoke("UpdateStars", showStarDeltaTime);
				break;
				
			case LevelSuccessState.BallsBonus:
				SwitchStateSound();
				ballsBonusText.text = ballsBonus.ToString();					
				ballsBonusText.transform.parent.gameObject.SetActiveRecursively(true);
				mainPlateBody.AddForceAtPosition(Vector3.forward * scoreForce, ballsBonusText.transform.parent.position);
				currentScore = ballsBonus;
				// The amount covers both what the counter has not yet reached and the new bonus;
				// e.g. target 1500, counter 1200 and a balls bonus of 2000 give 2300, so the
				// counter lands on 3500 about one switchStateTime later.
				addScore = targetScore - totalScore + currentScore;
				break;
				
			case LevelSuccessState.TimeBonus:
				SwitchStateSound();
				timeBonusText.text = timeBonus.ToString();					
				timeBonusText.transform.parent.gameObject.SetActiveRecursively(true);
				mainPlateBody.AddForceAtPosition(Vector3.forward * scoreForce, timeBonusText.transform.parent.position);
				currentScore = timeBonus;
				addScore = targetScore - totalScore + currentScore;						
				break;
				
			case LevelSuccessState.Finish:
				currentScore = 0;
				MenuManager.instance.EnableInput(true);
				break;

				
		}
		
		// Abs keeps a negative part from making the counter fall; Update then clamps at once,
		// because the counter already exceeds the lower target.
		addScore = Mathf.Abs(addScore);
		targetScore += currentScore;
		
		if(levelSuccessState != LevelSuccessState.Finish)
		{
			showStats = true;
			Invoke("SwitchState", switchStateTime);
		}
	}
	
	void NewHiscore()
	{
		AudioSource.PlayClipAtPoint(audioNewHiscore, Vector3.zero);
		hiscoreIcon.SetActiveRecursively(true);
	}
	
	void NewHiscore_push()
	{
		mainPlateBody.AddForceAtPosition(Vector3.forward * hiscoreForce, levelScoreText.transform.parent.position);
	}
	
	/// <summary>
	/// Works out every score part once per fade-in: the level score, the time bonus, the balls
	/// bonus and their sum levelScoreReal. That sum picks the star count and is saved if it beats
	/// the stored level score.
	/// </summary>
	void RecalcScore()
	{
		// Builds an identifier such as Level_1_05 for world index 0 and level index 4, with the
		// level number padded to two digits.
		string levelid = "Level_" + (GameSettings.instance.selectedWorld+1) + "_" + (GameSettings.instance.selectedLevel+1).ToString("d2");
		
		totalScore = targetScore = 0;
				
		int levelScoreReal = 0;
		if(GameStatusSingleplayer.instance)
			levelScore = GameStatusSingleplayer.instance.GetScore();
		else
			levelScore = 1000;
			
				
		levelScoreReal = levelScore;	
		
		// Shrinks the level score text when the score has five or more digits.
		if(levelScore > 9999)
			levelScoreText.transform.localScale = Vector3.one * 0.85f;
		else if(levelScore < -9999)
			levelScoreText.transform.localScale = Vector3.one * 0.8f;
		
		
		float time_limit = 30.0f;
		if(GameStatusSingleplayer.instance)
			time_limit = GameStatusSingleplayer.instance.levelConfig.timeLimit;
		
		float timeMultiply = 0.0f;
		
		if(GameSettings.instance && time_limit > 0)
			timeMultiply = GameSettings.instance.timeBonus/time_limit;
		
		activeStars = 0;
		
		if(GameStatusSingleplayer.instance)
			timeBonus = (int)(Mathf.Clamp(time_limit - GameStatusSingleplayer.instance.GameEndTime(), 0, time_limit) * timeMultiply );
		levelScoreReal += timeBonus;
		
		if(timeBonus >= GameStatusSingleplayer.instance.levelConfig.speedyScore)
		{
			GameSettings.instance.SetLevelSpeedy();
			TestFlightUnity.PassCheckpoint(levelid + "_speedy", false);
		}
		
		if(GameStatusSingleplayer.instance)
			ballsBonus = GameStatusSingleplayer.instance.GetBalls() * 1000;
		else
			ballsBonus = 3000;
		
		levelScoreReal += ballsBonus;
		
		if(levelScoreReal <= 0)
			Achievements.instance.reportAchievement("CK3_G3");
		
		
		if(GameStatusSingleplayer.instance && GameStatusSingleplayer.instance.levelConfig)
			totalStars = GameStatusSingleplayer.instance.levelConfig.CheckStars(levelScoreReal);
		else
			totalStars = 4;
	
		// The success sound plays only for a positive total, and three or more stars pick the star
		// variant.
		if(levelScoreReal > 0)
		{
			if(totalStars >= 3)
				GameStatusSingleplayer.instance.PlaySuccessStars();
			else
				GameStatusSingleplayer.instance.PlaySuccess();
		}
				
		TestFlightUnity.PassCheckpoint(levelid + "_stars_" + totalStars, false);
		
		// Shows the better of the previous best and this run's total.
		hiscoreText.text = Mathf.RoundToInt(Mathf.Max(hiscore, levelScoreReal)).ToString();
		
		if(GameSettings.instance)
		{
			// Score and stars are stored only when this run beats the stored score; the totals are
			// recalculated either way.
			if(levelScoreReal > GameSettings.instance.GetLevelScore())
			{
				// Save data
				GameSettings.instance.SetLevelScore(levelScoreReal);
				GameSettings.instance.SetLevelStars(totalStars);
			}			
			GameSettings.instance.RecalcStars();
			
			unlocked = GameStatusSingleplayer.instance.CheckUnlocked();
		}
	}
}
