/*
 * Toggle for one setting. Start restores the flag from PlayerPrefs, and UpdateOption shows it
 * either by playing the on or off clip or by swapping the two icons. A press flips the flag,
 * stores it as 1 or 0, and passes sound, music and iCloud changes to GameSettings before
 * refreshing the display. On each fade in, Facebook and Twitter options take their state from the
 * live login bindings.
 */
using UnityEngine;

public class MenuOption : MonoBehaviour {

	public OptionType type;
	public bool on;
	public GameObject iconOn;
	public GameObject iconOff;
	public AnimationClip animOn;
	public AnimationClip animOff;
	private MenuButton button;

	void Start() {
		// Both renderers are enabled up front; which icon shows is then settled by activation or
		// animation in UpdateOption.
		iconOn.renderer.enabled = true;
		iconOff.renderer.enabled = true;
		button = gameObject.GetComponent<MenuButton>();

		// Load stored value
		if(type != OptionType.None) {
			// For example, OptionType.Music is stored under EnableMusic. When the key is missing,
			// the inspector value of on is kept.
			string optionName = "Enable" + type.ToString();
			if(PlayerPrefs.HasKey(optionName)) {
				on = PlayerPrefs.GetInt(optionName) > 0;
			}
		}
		
		UpdateOption();
	}

	void OnFadeIn() {

		// Options with no type stop any running clip and set the icon alphas directly, so the
		// visible icon matches on at once.
		if(type == OptionType.None) {

			if(animation.isPlaying) {
				animation.Stop();
			}

			if(on && iconOff != null) {
				Color color = iconOff.renderer.material.color;
				color.a = 0.0f;
				iconOff.renderer.material.color = color;

				color = iconOn.renderer.material.color;
				color.a = 1.0f;
				iconOn.renderer.material.color = color;
			}
			else if(!on && iconOn != null) {
				Color color = iconOn.renderer.material.color;
				color.a = 0.0f;
				iconOn.renderer.material.color = color;

				color = iconOff.renderer.material.color;
				color.a = 1.0f;
				iconOff.renderer.material.color = color;
			}

		}
		
		CheckOption();

	}
	
	public void OnPressed() {
		ToggleOption();
	}

	private void CheckOption() {

		switch(type) {

			case OptionType.Sound:
				break;
				
			case OptionType.Facebook:
				// Social options are read back from the live login state on every fade in,
				// replacing the saved flag, and their icons follow.
				on = FacebookBinding.isSessionValid();
				UpdateOption();
			break;
			
			case OptionType.Twitter:
				print ("OptionType.Twitter");
				on = TwitterBinding.isLoggedIn();
				UpdateOption();
			break;

		}

	}
	
	private void ToggleOption() {
		
		ToggleOption(!on);
	}
	
	public void ToggleOption(bool turn_on) {
		
		on = turn_on;
		
		if(type != OptionType.None) {
			// Uses the same key as Start, so the saved value is restored on the next load.
			string optionName = "Enable" + type.ToString();
			print("ToggleOption: " + optionName + " = " + on);
			
			int enable = on ? 1 : 0;
			PlayerPrefs.SetInt(optionName, enable);
			
			switch(type) {
			
				case OptionType.Sound:
					GameSettings.instance.EnableSound(on);
				break;
				
				case OptionType.Music:
					GameSettings.instance.EnableMusic(on);
				break;
				
				case OptionType.iCloud:
					GameSettings.instance.EnableICloud(on);
				break;
			}
		}
		
		UpdateOption();
	}
	
	private void UpdateOption() {
		
		float delay = 0.5f;
		
		if(on) {
			if(animOn) {
				
				animation.Stop();
				animation.clip = animOn;
				animation.Play();
				
				// The button is disabled while the clip plays and is re-enabled by DelayedActivate
				// after 0.5 s, so a press cannot restart the clip partway.
				button.enabled = false;
				Invoke("DelayedActivate", delay);
			}
			else {
				iconOff.active = false;
				iconOn.active = true;
			}
		}
		else {
			if(animOff) {
				
				animation.Stop();
				animation.clip = animOff;
				animation.Play();
				
				button.enabled = false;
				Invoke("DelayedActivate", delay);
			}
			else {
				iconOff.active = true;
				iconOn.active = false;
			}
		}
		
	}
	
	private void DelayedActivate() {
		// The button may be absent by the time the delayed call fires.
		if(button) {
			button.enabled = true;
		}
	}
	
}
