using UnityEngine;

#if UNITY_IPHONE
using UnityEngine.SocialPlatforms;
#endif


public class MenuWorld : MonoBehaviour {

	public CustomTextMesh score;
	public CustomTextMesh scoreClassic;
	public CustomTextMesh scoreClassicAndroid;
	public CustomTextMesh stars;
	public CustomTextMesh starsEndlessUnlock;
	public GuiStar starIcon;
	public GameObject stats;
	public GameObject fxUpdate;
	public CustomTextMesh required;
	
	public Color lightColor;
	public float lightIntensity;
	public float lightRange;
	
	public CustomTextMesh scoreToBeatNick;
	public CustomTextMesh scoreToBeatValue;
	public Texture2D scoreToBeatDefaultTexture;
	public Renderer scoreToBeatAvatar;
	public GameObject scoreToBeatIOS;
	public GameObject scoreToBeatAndroid;
	
	public GameObject padlock;
	public Rigidbody padlockBody;
	public PadlockExplosion padlockDest;
	
	public GameObject padlockEndless;
	public GameObject plateEndless;
	
	public AudioClip audioClick;
	public AudioClip audioScoreUpdated;
	public AudioClip audioScoreStart;
	
	public MenuButton[] buttons;
	
	float currentStars;
	float currentScoreClassic;
	float currentScoreNormal;
	


	float deltaStars;
	float deltaScoreClassic;
	float deltaScoreNormal;
	int targetStars;
	int targetScoreClassic;
	int targetScoreNormal;
	bool refreshStats;
	int unlockedEndless = 0;
	float refreshStatsDelay;
	
	LocalizationTextMesh scoreToBeatNickLocText;
	string playerId = "";
	
	MenuButton buttonEndless;
	int worldNum;
	
	Vector3 padlockStartPosition;
	Quaternion padlockStartRotation;
	
	// Use this for initialization
	void Awake () 
	{
		worldNum = buttons[0].intValue;
		foreach(MenuButton button in buttons)
		{
			if(button != null)
			{
				button.intValue = worldNum;
				if(button.buttonType == ButtonType.Classic)
				{
					buttonEndless = button;
				}
			}
		}
	
		if(padlockBody)
		{
			padlockStartPosition = padlockBody.transform.position;
			padlockStartRotation = padlockBody.transform.rotation;
		}
		AudioManager.LoadSFX(ref audioClick);
		AudioManager.LoadSFX(ref audioScoreUpdated);
		AudioManager.LoadSFX(ref audioScoreStart);
		
		scoreToBeatNickLocText = scoreToBeatNick.gameObject.GetComponent<LocalizationTextMesh>();
		
		unlockedEndless = PlayerPrefs.GetInt("UnlockEndless",0);
		
		GameCenterWrapper.EventUpdateScoreToBeat += EvUpdateScoreToBeat;		
		
		#if UNITY_IPHONE
		scoreToBeatIOS.SetActive(true);
		scoreToBeatAndroid.SetActive(false);
		#else
		scoreToBeatIOS.SetActive(false);
		scoreToBeatAndroid.SetActive(true);
		#endif
	}
	
	void OnDisable()
	{
		FinishedScoreAudio();
		if(padlockBody && padlockBody.gameObject.activeSelf && padlockBody)
		{
			padlockBody.transform.position = padlockStartPosition;
			padlockBody.transform.rotation = padlockStartRotation;
		}
	}
	
	void OnDestroy()
	{
		GameCenterWrapper.EventUpdateScoreToBeat -= EvUpdateScoreToBeat;
	}
	
	void OnFadeIn()
	{
		int world = worldNum - 1;
		if(world < 0)
		{
			enabled = false;
			return;
		}
		refreshStats = false;

		int starsNeeded = GameSettings.instance.GetWorldStarsRequired(world) - GameSettings.instance.totalStars;
		int unlockedWorld = GameSettings.instance.unlockedWorld;

		if(starsNeeded <= 0 || GameSettings.instance.iapUnlockAll || unlockedWorld > world)
		{
			LockButtons(false);
		}
		else
		{
			LockButtons(true);
		}		

		if(!GameSettings.instance.IsEndlessUnlocked(world))
		{
			if(padlockEndless)
			{
				scoreToBeatAvatar.transform.parent.parent = padlockEndless.transform; //change transform parent
				buttonEndless.gameObject.SetActive(false);
				padlockEndless.SetActive(true); 
			}
		}
		else if(buttonEndless)
		{
			scoreToBeatAvatar.transform.parent.parent = buttonEndless.transform; //change transform parent
			buttonEndless.gameObject.SetActive(true);
			padlockEndless.SetActive(false);
		}

		//EndlessUnlock-----------------------------------
		if(unlockedEndless > 0 && unlockedEndless == worldNum)
		{
			plateEndless.SetActive(false);	
		}
		//EndlessUnlock-----------------------------------

		currentScoreClassic = GameSettings.instance.GetPrevWorldScoreClassic(world); //old
		scoreClassic.SetText(Mathf.RoundToInt(currentScoreClassic).ToString());
		scoreClassicAndroid.SetText(Mathf.RoundToInt(currentScoreClassic).ToString());
		targetScoreClassic = GameSettings.instance.GetWorldScoreClassic(world);
		
		GameSettings.instance.ResetPrevWorldScoreClassic(world);

		currentScoreNormal = GameSettings.instance.GetPrevWorldScore(world);
		score.SetText(Mathf.RoundToInt(currentScoreNormal).ToString());
		targetScoreNormal = GameSettings.instance.GetWorldScore(world);

		GameSettings.instance.ResetPrevWorldScore(world);
	

		currentStars = GameSettings.instance.GetPrevWorldStars(world);
		stars.SetText(Mathf.RoundToInt(currentStars).ToString()+"/60");
		starsEndlessUnlock.SetText(Mathf.RoundToInt(currentStars).ToString()+"/60");
		targetStars = GameSettings.instance.GetWorldStars(world);
		
		GameSettings.instance.ResetPrevWorldStars(world);
		
		deltaStars = targetStars - currentStars;
		deltaScoreClassic = targetScoreClassic - currentScoreClassic;
		deltaScoreNormal = targetScoreNormal - currentScoreNormal;
		
		string boardName = GameStatusSingleplayer.GetBoardName(worldNum);
		
		HighScore hs = GameCenterWrapper.instance.GetHiscoreToBeat(boardName,targetScoreClassic);
		if(hs != null)
		{
			if(playerId != hs.playerId)
			{
				playerId = hs.playerId;
				
				UpdateToBeatPhoto(hs.playerId);
				
				scoreToBeatNick.text = hs.alias;
				scoreToBeatValue.text = hs.score.ToString();
			}
			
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
			
			playerId = "";
			scoreToBeatValue.text = "";
			scoreToBeatAvatar.material.mainTexture = scoreToBeatDefaultTexture;
		}
		
		if(targetScoreClassic <= currentScoreClassic)
		{
			targetScoreClassic = -1;
		}
		if(targetScoreNormal <= currentScoreNormal)
		{
			targetScoreNormal = -1;
		}
		if(targetStars <= currentStars)
		{
			targetStars = -1;
		}
		
		if(buttons[0].locked)
		{
			required.text = starsNeeded.ToString();
		}
		else if(required && required.transform.parent.gameObject.active)
		{
			required.transform.parent.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Camera.main)
		{
			Vector3 pos = Camera.main.transform.parent.position;
			pos.z = 0.0f;
			
			Vector3 world_pos = transform.position;
			world_pos.y = 0.0f;
			world_pos.z = 0.0f;
			
			float sqrDistance = (pos - world_pos).sqrMagnitude;
			
			if(sqrDistance <= 0.1f)
			{
				if(!refreshStats)
				{
					refreshStats = true;
					refreshStatsDelay = 0.3f;
					if(targetStars > currentStars || targetScoreNormal > currentScoreNormal || targetScoreClassic > currentScoreClassic)
					{
						MenuManager.instance.EnableInput(false);
					}
					
					if(unlockedEndless > 0 && !plateEndless.activeSelf)
					{
						unlockedEndless = 0;
						Invoke("AnimEndless",0.4f);
					}
				}
			}
			if(sqrDistance <= 15)
			{
				if(MenuManager.instance.currentMenu && MenuManager.instance.currentMenu.slider && MenuManager.instance.currentMenu.slider.acticated)
				{
					GameSettings.instance.selectedWorld = buttons[0].intValue - 1;
				}
			}
		}
		
		if(refreshStatsDelay > 0.0f)
		{
			refreshStatsDelay -= Time.deltaTime;
		}
		
		if(refreshStats && refreshStatsDelay <= 0.0f)
		{
			if(targetScoreNormal > 0 || targetScoreClassic > 0 || targetStars > 0)
			{
				if(targetScoreNormal > 0 && currentScoreNormal >= targetScoreNormal - 0.9f) //normal
				{
					currentScoreNormal = targetScoreNormal;
					targetScoreNormal = -1;
					FinishedScoreAudio();
					GameObject fx = null; 
					fx = (GameObject)Instantiate(fxUpdate,score.GetCenterPosition(),Quaternion.identity);
					if(fx)
					{
						fx.transform.parent = score.transform;
					}
				}
				
				if(targetScoreClassic > 0 && currentScoreClassic >= targetScoreClassic - 0.9f)
				{
					currentScoreClassic = targetScoreClassic;
					targetScoreClassic = -1;
					FinishedScoreAudio();
					GameObject fx = null; 
					fx = (GameObject)Instantiate(fxUpdate,scoreClassic.GetCenterPosition(),Quaternion.identity);
					if(fx)
					{
						fx.transform.parent = scoreClassic.transform;
					}
				}
				if(targetStars > 0 && currentStars >= targetStars - 0.9f)
				{
					currentStars = targetStars;
					targetStars = -1;
					GameObject fx = (GameObject)Instantiate(fxUpdate,stars.GetCenterPosition(),Quaternion.identity);
					if(fx)
					{
						fx.transform.parent = starIcon.transform;
					}
					if (starsEndlessUnlock.gameObject.activeInHierarchy) {
						fx = (GameObject)Instantiate(fxUpdate,starsEndlessUnlock.GetCenterPosition(),Quaternion.identity);
						if(fx)
						{
							fx.transform.parent = starsEndlessUnlock.transform;
						}
					}
					if(starIcon)
					{
						starIcon.Toggle(false);
						starIcon.Toggle(true);
					}
				}
				
				if(targetScoreClassic > 0)
				{
					currentScoreClassic += deltaScoreClassic * Time.deltaTime * 1.0f;
					currentScoreClassic = Mathf.Min(currentScoreClassic,(float)targetScoreClassic);
					UpdateScoreAudio();
				}
				
				scoreClassic.SetText(Mathf.RoundToInt(currentScoreClassic).ToString());
				scoreClassicAndroid.SetText(Mathf.RoundToInt(currentScoreClassic).ToString());
				
				if(targetScoreNormal > 0)
				{
					currentScoreNormal += deltaScoreNormal * Time.deltaTime * 1.0f;
					currentScoreNormal = Mathf.Min(currentScoreNormal,(float)targetScoreNormal);
					UpdateScoreAudio();
				}
				
				if(targetStars > 0)
				{
					currentStars += deltaStars * Time.deltaTime * 0.8f;
					currentStars = Mathf.Min(currentStars,(float)targetStars);
				}
				
				score.SetText(Mathf.RoundToInt(currentScoreNormal).ToString());
				stars.SetText(Mathf.RoundToInt(currentStars).ToString()+"/60");
				starsEndlessUnlock.SetText(Mathf.RoundToInt(currentStars).ToString()+"/60");
				if(targetStars <= 0 && targetScoreNormal <= 0 && targetScoreClassic <= 0)
				{
					MenuManager.instance.EnableInput(true);
					refreshStats = false;
				}
			}
		}
	}
	

	void UpdateScoreAudio()
	{
		if(!audio.isPlaying)
		{
			audio.clip = audioClick;
			audio.loop = true;
			audio.pitch = 1.0f;
			audio.Play();
			
			audio.PlayOneShot(audioScoreStart);
		}
	}
	
	void FinishedScoreAudio()
	{
		if(audio.loop)
		{
			audio.clip = null;
			audio.loop = false;
			AudioSource.PlayClipAtPoint(audioScoreUpdated,transform.position);
		}
	}
	
	//EndlessUnlock-----------------------------------
	public void Unlock()
	{		
		padlock.SetActive(false);
		padlockDest.gameObject.SetActive(true);
		padlockDest.Explode();
	}
	//EndlessUnlock-----------------------------------
	
	void LockButtons(bool locked)
	{
		foreach(MenuButton b in buttons)
		{
			if(b != null && b.buttonType != ButtonType.Leaderboards)
			{
				b.Lock(locked);
				b.locked = locked;
			}
		}
		
		if(locked)
		{
			//normal mode
			padlock.SetActive(true);
		}
		else
		{
			padlock.SetActive(false);
		}
	}
	
	void EnableColliders(bool enable)
	{
		foreach(MenuButton b in buttons)
		{
			if(b != null)
			{
				b.collider.enabled = enable;
			}
		}
	}
	
	void AnimEndless()
	{
		plateEndless.SetActive(true);
		plateEndless.animation.Play();
		PlayerPrefs.SetInt("UnlockEndless",0);
	}
	
	public void UpdateToBeatPhoto(string id)
	{
		Texture2D photo = GameCenterWrapper.instance.GetPlayerPhoto(id);
		if(photo)
		{
			scoreToBeatAvatar.material.mainTexture = photo;
		}
		else
		{
			scoreToBeatAvatar.material.mainTexture = scoreToBeatDefaultTexture;
		}
	}
	
	void EvUpdateScoreToBeat(string category)
	{
		//update only when active
		if(gameObject.activeSelf)
		{
			if(category == GameStatusSingleplayer.GetBoardName(worldNum))
			{
				int scoreToBeat = GameSettings.instance.GetWorldScoreClassic(worldNum-1);
				HighScore hs = GameCenterWrapper.instance.GetHiscoreToBeat(GameStatusSingleplayer.GetBoardName(worldNum),scoreToBeat);
				if(hs == null)
				{
					return;
				}
				
				UpdateToBeatPhoto(hs.playerId);
				
				scoreToBeatNick.text = hs.alias;
				scoreToBeatValue.text = hs.score.ToString();

				if(scoreToBeatNickLocText != null)
				{
					scoreToBeatNickLocText.SetForced(true);
					scoreToBeatNickLocText.UpdateCharacterSize();
				}
			}
			
		}
	}
}
