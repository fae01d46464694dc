/*
 * Fills the info menu on fade-in with the collected stars, total score, speedy count and a
 * score-to-beat entry from the leaderboard wrapper. The challenge button appears only when a
 * challenge can be sent. An event handler added in Awake refreshes the score-to-beat entry while
 * the object is active, and OnDestroy removes it.
 */
using UnityEngine;

public class MenuInfo : MonoBehaviour
{
	public CustomTextMesh collectedStars;
	public CustomTextMesh totalScore;
	
	public MenuButton challengeButton;
	
	public CustomTextMesh scoreToBeatNick;
	public CustomTextMesh scoreToBeatValue;
	public Texture2D scoreToBeatDefaultTexture;
	LocalizationTextMesh scoreToBeatNickLocText;
	public Renderer scoreToBeatAvatar;
	
	public CustomTextMesh speedyValue;
	
	public IDNews iDNews;
	
	void Awake()
	{
		scoreToBeatNickLocText = scoreToBeatNick.gameObject.GetComponent<LocalizationTextMesh>();
		GameCenterWrapper.EventUpdateScoreToBeat += EvUpdateScoreToBeat;
	}
	
	void OnDestroy()
	{
		// Removing the handler stops the static event from calling into a destroyed object.
		GameCenterWrapper.EventUpdateScoreToBeat -= EvUpdateScoreToBeat;
	}
	
	void OnFadeIn()
	{
		if(iDNews)iDNews.DisableIconAnim();
		
		if(collectedStars)
		{			
			// Stats are recalculated before totalStars is read.
			GameSettings.instance.RecalcStats();			
			collectedStars.text = GameSettings.instance.totalStars.ToString() + "/240";
		}
		
		var score = GameSettings.instance.totalScore;

		if(totalScore)
		{
			totalScore.text = score.ToString();
		}
		
		string category = "CK3_ScoreGlobal";
		// The button is hidden when challenges are unavailable, the button is locked, the score is
		// zero or less, or a challenge was already sent for this score.
		if(!GameCenterWrapper.instance.isGCChallengeAvailable() ||
			challengeButton.locked ||
			score <= 0 ||			
			GameCenterWrapper.instance.isChallengeSent(score, category))
		{
			challengeButton.gameObject.SetActive(false);
		}
		else
		{
			challengeButton.gameObject.SetActive(true);
		}
		
		speedyValue.text = GameSettings.instance.GetSpeedyCount().ToString() + "/80";
		
		HighScore toBeat = GameCenterWrapper.instance.GetHiscoreToBeat(category, score);
		if(toBeat != null)
		{	
			UpdateToBeatPhoto(toBeat.playerId);
	
			scoreToBeatNick.text = toBeat.alias;
	
			scoreToBeatValue.text = toBeat.score.ToString();
			if(scoreToBeatNickLocText != null)
			{
				// SetForced(true) goes with the alias text here; the else branch turns it off and
				// resets the text.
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
			scoreToBeatValue.text = string.Empty;
			// With no score to beat, the value is cleared and the avatar goes back to the default
			// texture.
			scoreToBeatAvatar.material.mainTexture = scoreToBeatDefaultTexture;

		}
	}

	public void UpdateToBeatPhoto(string id)
	{
		var photo = GameCenterWrapper.instance.GetPlayerPhoto(id);
		// Falls back to the default texture when no photo is available.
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
		if(gameObject.activeSelf)
		{
			// Uses the fixed global category and the current total score whatever the category
			// argument is, and leaves the display as it is when nothing is found.
			HighScore toBeat = GameCenterWrapper.instance.GetHiscoreToBeat("CK3_ScoreGlobal", GameSettings.instance.totalScore);
			if(toBeat == null)
				return;
			UpdateToBeatPhoto(toBeat.playerId);
			
			scoreToBeatNick.text = toBeat.alias;
	
			scoreToBeatValue.text = toBeat.score.ToString();
			
			if(scoreToBeatNickLocText != null)
			{
				scoreToBeatNickLocText.SetForced(true);
				scoreToBeatNickLocText.UpdateCharacterSize();
			}
		}
		
	}
}
