/*
 * Slides a plate in or out with a matching sound. It also makes itself the pivot of every child
 * MenuButton, so their Show and Hide messages reach it.
 */
using UnityEngine;

public class GuiTogglePlate : MonoBehaviour
{
	public AnimationClip slideIn;
	public AudioClip audioSlideIn;
	
	public AnimationClip slideOut;
	public AudioClip audioSlideOut;
	
	void Awake()
	{
		AudioManager.LoadSFX(ref audioSlideIn);
		AudioManager.LoadSFX(ref audioSlideOut);
		
		MenuButton[] buttons = gameObject.GetComponentsInChildren<MenuButton>();
		foreach(MenuButton button in buttons)
		{
			button.pivot = this.gameObject;
		}
		
		// Clearing the clip lets the first Show or Hide call pass its check.
		animation.clip = null;
	}
		
	public void Show()
	{
		// Nothing plays when the in clip is already current, so repeated Show calls do not restart
		// the slide.
		if(animation.clip != slideIn)
		{
			animation.clip = slideIn;
			animation.Play();		
			
			if(audioSlideIn)
				AudioSource.PlayClipAtPoint(audioSlideIn, Vector3.zero);
		}
		
	}
	
	public void Hide()
	{
		if(animation.clip != slideOut)
		{
			animation.clip = slideOut;
			animation.Play();		
			
			if(audioSlideOut)
				AudioSource.PlayClipAtPoint(audioSlideOut, Vector3.zero);			
		}
	}
	
	/// <summary>
	/// Unpauses the game, asks the menu to go back after a delay, and hides the plate.
	/// </summary>
	void Back()
	{
		GameStatusSingleplayer.instance.Pause(false);
		MenuManager.instance.DelayedBack();
		gameObject.SetActiveRecursively(false);
	}
}
