/*
 * Per-menu settings component that records the menu's start position, gathers child MenuLevel
 * components on level-select menus and caches a sibling MenuSlider. It answers where the camera
 * should aim and with what screen-dependent offset. Its fade callbacks quick-hide or quick-show
 * the GuiPause components on hideMenus, and ShowPlates switches the pivot objects.
 */
using UnityEngine;

public class MenuObject : MonoBehaviour {
	
	public bool disableOnAwake = true;
	public MenuType menuType;
	public GameObject previousMenu;
	public MenuButton backButton;
	public bool showStars;
	public Vector3 offset = Vector3.zero;
	public Vector3 offsetWideScreen;
	public Vector3 rotation;
	public GameObject[] hideMenus;
	public GameObject[] pivots;

	public Color lightColor;
	public float lightIntensity;
	public float lightRange;
	public Vector3 lightOffset;
	public Vector3 lightOffsetSelection;
	public bool ignoreLightSetup = false;

	// Only use on 'SelectWorld' menus
	[HideInInspector]
	public MenuSlider slider;

	[HideInInspector]
	public Vector3 startPosition;
	private MenuLevel[] levels;

	void Awake() {

		startPosition = transform.position;
		
		if(menuType == MenuType.SelectLevel) {
			levels = gameObject.GetComponentsInChildren<MenuLevel>();
		}
		
		if(disableOnAwake) {
		}

		// Null when the object has no MenuSlider, in which case GetTargetPosition just returns
		// this transform's position.
		slider = gameObject.GetComponent<MenuSlider>();

	}

	void OnFadeIn() {
		foreach(GameObject menu in this.hideMenus) {
			GuiPause guiPause = menu.GetComponent<GuiPause>();
			if(guiPause != null) {
				guiPause.HideQuick();
			}
		}
	}

	void OnFadeOut() {
		foreach(GameObject menu in this.hideMenus) {
			GuiPause guiPause = menu.GetComponent<GuiPause>();
			if(guiPause != null) {
				guiPause.ShowQuick();
			}
		}
	}

	public void ShowPlates(bool show) {
		foreach(GameObject pivot in this.pivots) {
			// Skips unassigned or destroyed pivots and only calls SetActive on pivots whose state
			// differs.
			if(pivot && pivot.activeSelf != show) {
				pivot.SetActive(show);
			}
		}
	}

	public Vector3 GetTargetPosition() {

		Vector3 position = transform.position;

		// On SelectWorld menus the slider supplies the position of the chosen world slot. On other
		// menus the slider is collapsed onto its transform and this object's own position is
		// returned.
		if(slider != null) {
			// Slider ignore the X axis movement if the camera is sliding
			if(menuType == MenuType.SelectWorld) {
				position = slider.GetTargetPosition();
			}
			else {
				slider.ResetPosition();
			}
		}

		return position;
	}

	public Vector3 GetOffset() {
		// Height over width, so portrait 3:4 gives 1.333 and weight 0 (offset), 9:16 gives 1.778
		// and weight 1 (offsetWideScreen), and 1.5 gives about 0.375. Landscape ratios below 1.333
		// clamp to 0.
		float aspect = (float)Screen.height / (float)Screen.width;
		float lerpAspect = Mathf.InverseLerp(1.333f, 1.778f, aspect);
		return Vector3.Lerp(this.offset, this.offsetWideScreen, lerpAspect);
	}
	
	[ContextMenu("DefaultRotation")]
	void DefaultRotation() {
		// Editor context-menu helper that copies the main camera's current Euler angles into
		// rotation.
		this.rotation = Camera.main.transform.rotation.eulerAngles;
	}
	

}
