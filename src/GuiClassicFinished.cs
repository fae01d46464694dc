/*
 * Runs the classic-mode end screen. It counts the run's score up on screen, and if that score
 * beats the saved best, it counts the score up again into the best-score field. OnFadeIn reads the
 * old best and saves the new one through RecalcScore. It then fills the score-to-beat plate and
 * schedules StartSequence, which plays the slide-in animations. After statsDelay, ShowStats starts
 * the count. Update moves through the ClassicFinishedState values EndlessScore, BestScore and
 * Finish, and ShowBestScore chooses between the last two; a looping click plays while counting and
 * an effect spawns as each count ends.
 */
using UnityEngine;
using System;

public class GuiClassicFinished : MonoBehaviour
{
    public CustomTextMesh totalScoreText;
	public CustomTextMesh bestScoreText;
	public CustomTextMesh toBeatNameText;
	public CustomTextMesh toBeatScoreText;
	
	private LocalizationTextMesh scoreToBeatNickLocText;
	
    public GameObject hiscoreIcon;
    public GameObject bestScoreFx;
    public Renderer scoreToBeatAvatar;
	
	public float statsDelay = 0.45f;
	
    public AudioClip audioClick;
    public AudioClip audioFinish;
    public AudioClip audioNewHiscore;

    public Animation slideAnimation;
	public Animation slideNaviAnimation;
	public Animation slideChallengeAnimation;
	public Animation slideCommunityAnimation;
    public Rigidbody mainPlateBody;
	public GameObject[] challengePlateWires;
	public GameObject[] challengePlateJoints;
	public GameObject challengePlateBody;
	
    public float hiscoreForce;
	
    private ClassicFinishedState classicFinishedState;
    private float totalScore;
    private float targetScore;
	private float addScore;
	
	private int hiscore;
    /// <summary>
    /// Static flag, set back to false on every Awake of this component.
    /// </summary>
    [HideInInspector] public static bool unlocked;
	
	#region UNITY_METHODS

	void Awake()
	{
		this.classicFinishedState = ClassicFinishedState.None;
		GuiClassicFinished.unlocked = false;
		
		scoreToBeatNickLocText = toBeatNameText.gameObject.GetComponent<LocalizationTextMesh>();
		
		// Deactivates this object and all children, then reactivates this object alone, so it
		// still gets OnFadeIn and Update while its children stay hidden.
		this.gameObject.SetActiveRecursively(false);
		this.gameObject.active = true;
		
		hiscore = 0;
		
		AudioManager.LoadSFX(ref audioClick);
		AudioManager.LoadSFX(ref audioFinish);
		AudioManager.LoadSFX(ref audioNewHiscore);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Set when the first count ends this frame; ShowBestScore is called only after the text
		// below gets its final value.
		bool tryToSend = false;
		if(classicFinishedState == ClassicFinishedState.EndlessScore || classicFinishedState == ClassicFinishedState.BestScore)
		{
			// Counts at addScore per second; for a score of 2000 that is 500 per second, so the
			// count takes four seconds.
			totalScore += addScore*Time.deltaTime;
			
			// Kept because reaching the target can switch the state to Finish, and the field that
			// was counting must still receive its final value this frame.
			ClassicFinishedState prevState = classicFinishedState;
			
			if (totalScore >= targetScore)
			{
				totalScore = targetScore;
				AudioSource.PlayClipAtPoint(audioFinish, Vector3.zero);
				
				Vector3 offset = totalScoreText.transform.forward*0.5f;
				
				// The end of the first count hands off to ShowBestScore; the end of the second
				// count ends the sequence.
				if(classicFinishedState == ClassicFinishedState.EndlessScore)
				{
	            	GameObject fx = (GameObject)GameObject.Instantiate(bestScoreFx, totalScoreText.GetCenterPosition() - offset, Quaternion.identity);
					if(fx!= null)
					{
						fx.transform.parent = totalScoreText.transform;
					}
					tryToSend = true;
				}
				else if(classicFinishedState == ClassicFinishedState.BestScore)
				{
	            	GameObject fx = (GameObject)GameObject.Instantiate(bestScoreFx, bestScoreText.GetCenterPosition() - offset, Quaternion.identity);
					if(fx!= null)
					{
						fx.transform.parent = bestScoreText.transform;
					}
					
					this.classicFinishedState = ClassicFinishedState.Finish;
				}
				
				// Ends the looping click once its current play finishes.
				this.audio.loop = false;
	        }
			else if (!this.audio.isPlaying)
			{
				this.audio.clip = audioClick;
				this.audio.loop = true;
				this.audio.pitch = 1.0f;
				this.audio.Play();
			}
			
			if(prevState == ClassicFinishedState.EndlessScore)
			{
				// A score of zero leaves the field showing the 0 set in OnFadeIn.
				if(totalScore > 0)
				{
					totalScoreText.text = Mathf.RoundToInt(totalScore).ToString();
				}
			}
			else if(prevState == ClassicFinishedState.BestScore)
			{
				if(totalScore > 0)
				{
					bestScoreText.text = Mathf.RoundToInt(totalScore).ToString();
				}
			}
		}
		else if (this.audio.loop)
		{
			this.audio.loop = false;
		}
		
		if(tryToSend)
		{
			ShowBestScore();
		}
	}

	void OnDisable()
	{
		// Cancels the pending StartSequence, ShowStats and NewHiscore calls so none fires while
		// the screen is disabled.
		CancelInvoke();
	}
	
	void OnFadeIn()
	{
		// Update does nothing until ShowStats moves the state to EndlessScore.
		classicFinishedState = ClassicFinishedState.None;
		
		this.gameObject.SetActiveRecursively(true);
		
		if(GameSettings.instance)
		{
			// Read before RecalcScore saves the new best, so hiscore keeps the previous record
			// used here and later by ShowBestScore.
			hiscore = GameSettings.instance.GetScoreClassic();
			if(hiscore < GameStatusSingleplayer.instance.GetScore())
			{
				Invoke("NewHiscore", 2.0f);
			}
			
			bestScoreText.SetText(hiscore.ToString());
		}
		
		RecalcScore();
		
		// Clear
		totalScoreText.text = "0";
				
		// hiscore icon
		hiscoreIcon.SetActiveRecursively(false);
		
		int world = GameSettings.instance.selectedWorld;
		string board = GameStatusSingleplayer.GetBoardName(world+1);
		// Looks up the leaderboard entry to beat above the larger of this run's score and the
		// saved best, on the board for the selected world plus one.
		HighScore scoreToBeat = GameCenterWrapper.instance.GetHiscoreToBeat(board, Mathf.Max(GameStatusSingleplayer.instance.GetScore(), GameSettings.instance.GetScoreClassic()));
		if(scoreToBeat != null)
		{
			UpdateToBeatPhoto(scoreToBeat.playerId);
			
			toBeatNameText.text = scoreToBeat.alias;
			toBeatScoreText.text = scoreToBeat.score.ToString();
			
			if(scoreToBeatNickLocText != null)
			{
				scoreToBeatNickLocText.SetForced(true);
				scoreToBeatNickLocText.UpdateCharacterSize();
			}
		}
		else
		{
			if(scoreToBeatNickLocText != null)
			{
				scoreToBeatNickLocText.SetForced(false);
				scoreToBeatNickLocText.ResetText();
			}
			// With no entry to show, the whole plate holding the score-to-beat is hidden.
			toBeatScoreText.transform.parent.gameObject.SetActive(false);
		}

		// The challenge plate is hidden if challenges are unavailable, if one was already sent for
		// this score on this board, or if there is no positive score; for example, a run of 0 with
		// no saved best hides it.
		int ceilScore =(int)Mathf.Max(targetScore, hiscore); 
		if(		GameCenterWrapper.instance.isGCChallengeAvailable() == false 
			||	GameCenterWrapper.instance.isChallengeSent(Mathf.RoundToInt(ceilScore), board) == true
			||	ceilScore <= 0
			)
		{
			slideChallengeAnimation.gameObject.SetActive(false);
			foreach (GameObject wire in challengePlateWires)
				wire.SetActive(false);
		}

		// Delay start
		Invoke("StartSequence", 0.3f);
	}
	
	void StartSequence()
	{
		if(slideAnimation)
		{
			slideAnimation.Play();
		}
		if(slideNaviAnimation)
		{
			slideNaviAnimation.Play();
		}
		
		if(slideChallengeAnimation)
		{
			slideChallengeAnimation.Play();
		}
		
        // The count starts statsDelay seconds after the slides begin.
        Invoke("ShowStats",statsDelay);
	}
	
	void EndSequence()
	{
		if(slideAnimation)
		{
			slideAnimation.Play("Slide_Success_out");
		}
		if(slideCommunityAnimation)
		{
			// The community panel slides out only when its world y is at most 10.
			if(slideCommunityAnimation.transform.position.y <= 10)
			{
				slideCommunityAnimation.Play("Slide_Community_out");
			}
		}
	}
	
	void NewHiscore()
	{
		AudioSource.PlayClipAtPoint(audioNewHiscore, Vector3.zero);
		hiscoreIcon.SetActiveRecursively(true);
	}

    void NewHiscore_push()
    {
        // Pushes the main plate along world forward by hiscoreForce, applied at the icon's parent
        // rather than the centre, so the plate also turns.
        mainPlateBody.AddForceAtPosition(Vector3.forward * hiscoreForce, hiscoreIcon.transform.parent.position);
    }

	void ShowStats()
	{
		classicFinishedState = ClassicFinishedState.EndlessScore;
	}

	void ShowBestScore()
	{
		// hiscore still holds the record from before this run, so the second count runs only for a
		// new best.
		if(hiscore < targetScore)
		{
			// Add to total score
			totalScore = 0;
			
			if(GameStatusSingleplayer.instance)
			{
				targetScore = GameStatusSingleplayer.instance.GetScore();
			}
			else
			{
				targetScore = 1000;
			}
			// Twenty times the first rate: for 2000 points, 500 per second becomes 10000, so the
			// count takes a fifth of a second.
			addScore *= 20;
			classicFinishedState = ClassicFinishedState.BestScore;
			
			GameStatusSingleplayer.instance.PlaySuccessStars();
		}
		else
		{
			this.classicFinishedState = ClassicFinishedState.Finish;
		}
	}
	
	void RecalcScore()
	{
		totalScore = 0;
		
		if(GameStatusSingleplayer.instance)
		{
			targetScore = GameStatusSingleplayer.instance.GetScore();
		}
		else
		{
			targetScore = 1000;
		}
		// The cast drops any fraction before the value is compared and saved.
		int ceilScore =(int)targetScore; 
		// The rate makes the count last four seconds, with a floor of 100 per second; a score of
		// 200 gives 50, which is raised to 100, so the count takes two seconds.
		addScore = targetScore / 4f;
		addScore = Mathf.Max(addScore, 100);
		
		// Save best score
		if(GameSettings.instance)
		{
			if(ceilScore > GameSettings.instance.GetScoreClassic())
			{
				GameSettings.instance.SetScoreClassic(ceilScore);
			}
			GameSettings.instance.RecalcStars();
		}
		
		// Saves the stored best whether or not this run changed it.
		GameSettings.instance.Save(GameSettings.instance.GetScoreClassic());
	}

	/// <summary>
	/// Can also be run from the component's context menu in the inspector.
	/// </summary>
	[ContextMenu("Detach")]
	public void Detach()
	{
		// Frees the challenge plate: removes its spring, moves the joint objects under it, clears
		// drag and throws it with a random spin and a push.
		SpringJoint joint = challengePlateBody.GetComponent<SpringJoint>();
		Destroy(joint);
		
		foreach (GameObject plateJoint in challengePlateJoints)
			plateJoint.transform.parent = challengePlateBody.transform;
		
		challengePlateBody.rigidbody.drag = 0;
		
		// insideUnitCircle gives (x, y, 0); the 90 degree turn about X moves it into the XZ plane,
		// so the spin axis is horizontal with a length of up to 3.
		Vector3 torque = Quaternion.Euler(90,0,0) * (Vector3)UnityEngine.Random.insideUnitCircle * 3f;
		Vector3 velocity = Camera.main.transform.forward * 10f;
		
		// VelocityChange ignores mass, so the plate gets exactly this spin and a speed of 10 along
		// the camera's forward.
		challengePlateBody.rigidbody.AddTorque(torque, ForceMode.VelocityChange);
		challengePlateBody.rigidbody.AddForce(velocity, ForceMode.VelocityChange);
	}
	
	#endregion
	
	#region TO BEAT SCORE
	
	public void UpdateToBeatPhoto(string id)
	{
		// If photo is still the same, reuse it
		if(id == MenuManager.instance.scoreToBeatPlayerId)
		{
			scoreToBeatAvatar.material.mainTexture = MenuManager.instance.scoreToBeatAvatar.material.mainTexture;
		}
		Texture2D previusTexture = (Texture2D)scoreToBeatAvatar.material.mainTexture;
		
		Texture2D newTexture = null;
		// An empty id skips the photo lookup and falls through to the default texture.
		if(id != string.Empty)
		{
		 	newTexture = GameCenterWrapper.instance.GetPlayerPhoto(id);
	    }
		
 		if(newTexture)
		{
			scoreToBeatAvatar.material.mainTexture = newTexture;
        }
		else
		{
			scoreToBeatAvatar.material.mainTexture = MenuManager.instance.scoreToBeatDefaultTexture;
    	}
		
		// The replaced texture is destroyed only if it is neither MenuManager's default texture
		// nor the menu avatar's current texture.
		if(scoreToBeatAvatar.material.mainTexture != previusTexture
		&& previusTexture != null
		&& previusTexture != MenuManager.instance.scoreToBeatDefaultTexture
		&& previusTexture != MenuManager.instance.scoreToBeatAvatar.material.mainTexture)
		{
			Destroy(previusTexture);
		}
	}
	
	#endregion
}
