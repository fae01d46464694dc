/*
 * Fills the congratulations plate on fade-in. It hides all three unlock panels, then shows one of
 * them by priority: the coming-soon plate first, then an unlocked world, then an unlocked endless
 * mode. The chosen panel gets its plate texture and name, and the pivot's animation plays.
 */
using UnityEngine;

public class GuiCongratulations : MonoBehaviour
{	
	public GameObject pivot;
    public TextMesh unlockWorldNameText;
    public TextMesh unlockEndlessNameText;
	public GameObject unlockWorld;	
	public GameObject unlockEndless;
	public GameObject unlockComingSoon;
    public Renderer worldIcon;
	public Renderer endlessIcon;
	public Renderer comingSoonIcon;
	
	void OnFadeIn()
	{
		unlockComingSoon.SetActive(false);
		unlockWorld.SetActive(false);
		unlockEndless.SetActive(false);
		MenuManager.instance.menuShadowProjector.SetActive(true);
		
		if(GameStatusSingleplayer.instance.unlockedComingSoon)
		{
			// The flag is cleared here so the coming-soon plate appears only once.
			GameStatusSingleplayer.instance.unlockedComingSoon = false;
			
			string resource = "Textures/Plates/menu_plate_w05a";
			Texture2D resourceTexture = (Texture2D)Resources.Load(resource, typeof(Texture2D));
			comingSoonIcon.material.mainTexture = resourceTexture;
			
			unlockComingSoon.SetActive(true);
		}
		else if(GameStatusSingleplayer.instance.unlockedWorld >= 0)
		{
			string world = GameSettings.instance.GetWorldName(GameStatusSingleplayer.instance.unlockedWorld - 1).ToLower();
	        // Plate textures are loaded from Resources by the lowercased world name under
	        // Textures/Plates.
	        string resource = "Textures/Plates/menu_plate_" + world;
	        Texture2D resourceTexture = (Texture2D)Resources.Load(resource, typeof(Texture2D));
	        worldIcon.material.mainTexture = resourceTexture;
	
	        unlockWorld.SetActive(true);
			if (unlockWorldNameText != null)
			{
				unlockWorldNameText.text = GameSettings.instance.GetFullName(GameStatusSingleplayer.instance.unlockedWorld-1);
			}
			// As with the score-to-beat name, forced mode is set on the name's localization
			// component and its character size is recomputed.
			LocalizationTextMesh locWorldNameText = (unlockWorldNameText != null) ? unlockWorldNameText.gameObject.GetComponent<LocalizationTextMesh>() : null;
			if(locWorldNameText != null)
			{
				locWorldNameText.SetForced(true);
				locWorldNameText.UpdateCharacterSize();
			}
		}
		else if(GameStatusSingleplayer.instance.unlockedEndless >= 0)
		{
			// Unlike the world branch, the endless index is passed as it is.
			string world = GameSettings.instance.GetWorldName(GameStatusSingleplayer.instance.unlockedEndless).ToLower();
	        string resource = "Textures/Plates/menu_plate_" + world;
	        Texture2D resourceTexture = (Texture2D)Resources.Load(resource, typeof(Texture2D));
	        endlessIcon.material.mainTexture = resourceTexture;
	
	        unlockEndless.SetActive(true);
			if (unlockEndlessNameText != null)
			{
				unlockEndlessNameText.text = GameSettings.instance.GetFullName(GameStatusSingleplayer.instance.unlockedEndless);
			}
		}
		
		pivot.SetActive(true);
		pivot.animation.Play();		
	}
}
