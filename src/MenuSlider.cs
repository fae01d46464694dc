/*
 * Slides a GUI camera between world slots. A press on this object's collider grabs; once the drag
 * passes 0.15 units on one axis it moves targetPosition horizontally or vertically. On release,
 * targetPosition eases to the selected slot with SmoothDamp. A horizontal drag picks a
 * neighbouring slot, lights the matching MenuWorld through MenuLight and shows or hides the
 * unlock-all prompt. Overdragging past an end fires an activate button through MenuManager.
 * Nothing but release handling runs until ActivateSlide(true), and OnFadeOut switches it off
 * again.
 */
using UnityEngine;

public class MenuSlider : MonoBehaviour {

	// Public parameters
	public float slidingSpeed = 0.4f;
	public float step;
	/// <summary>
	/// Slide width from the first slot; endPosition.x is startPosition.x plus range.
	/// </summary>
	public float range;
	public GameObject guiCamera;
	public MenuBack homeIcon;
	
	private Camera raycastCamera;
	public GameObject arrowRight;
	public GameObject arrowLeft;
	public MenuButton activateLeft;
	public MenuButton activateRight;
	public MenuButton activateUp;
	public MenuButton activateDown;
	public AudioClip customSlideSfx;
	public GuiDot[] dots;
	
	// Private parameters
	private bool isSliding = false;
	private bool grabbed = false;
	private Vector3 grabPoint;
	private Vector3 startPosition;
	public Vector3 targetPosition;
	private Vector3 endPosition;
	private Vector2 invScreenSize;
	int activeSlot;
	/// <summary>
	/// -1 means no slot is chosen; OnFadeOut sets it back to -1.
	/// </summary>
	int selectedSlot;
	Vector2 speed;
	bool playSlideSfx;
	MenuSlideState slideState;
	MenuObject localMenu;
	MenuWorld[] worldList;
	[HideInInspector]
	public bool acticated = false;
	[HideInInspector]
	public float dotTimeout = 0.0f;
	private Renderer[] dotRenderers;

	void Awake () {
		localMenu = gameObject.GetComponent<MenuObject>();
		slideState = MenuSlideState.None;
		grabbed = false;
		acticated = false;
		isSliding = false;
		
		// START
		startPosition = transform.position;
		// This z never reaches the camera, because positioning keeps the camera's own z.
		startPosition.z = -5.0f;
		targetPosition = startPosition;
		
		// END
		endPosition = startPosition;
		endPosition.x += range;

		selectedSlot = -1;
		dotTimeout = 0.0f;

		// Connect menu worlds in this menu object
		worldList = gameObject.GetComponentsInChildren<MenuWorld>();

		// Acquire camera
		raycastCamera = Camera.main;

		// Precalculate inverse screen size
		invScreenSize = new Vector3(1.0f / Screen.width, 1.0f / Screen.height, 1.0f);

		AudioManager.LoadSFX(ref customSlideSfx);
		playSlideSfx = false;

		// Every slot calculation divides by step, so values below 1 are replaced with 10.
		if(this.step < 1.0f) {
			this.step = 10.0f;
		}
	}
	
	public void ActivateSlide(bool enable) {
		acticated = enable;
	}

	void LateUpdate() {
		
		// Release is handled before the activation check, so grabbed clears and a queued slide
		// sound plays even while sliding is switched off.
		if(Input.GetMouseButtonUp(0)) {
			grabbed = false;
			
			if(playSlideSfx) {
				playSlideSfx = false;
				AudioSource.PlayClipAtPoint(customSlideSfx, Vector3.zero);
			}
		}

		if(!acticated || !guiCamera) {
			return;
		}
		
		// Timeout
		if(this.dotTimeout > 0.0f) {
			this.dotTimeout -= Time.deltaTime;
		}
		
		// Move between menu worlds
		if(MenuManager.instance.IsInputEnabled() && !MenuScroll.scroll && !CameraPivotMove.isZooming) {
			RaycastHit hit;
			
			// Grab
			if(this.dotTimeout <= 0.0f && Input.GetMouseButtonDown(0) && collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100)) {
				
				grabPoint = hit.point;
				// The slot nearest the camera at grab time; a camera position, minus the offset,
				// 22 units right of start with step 10 gives slot 2.
				activeSlot = Mathf.RoundToInt((guiCamera.transform.position.x - localMenu.GetOffset().x - startPosition.x) / step);
				speed = Vector2.zero;
				grabbed = true;
			}
			
			// Drag
			if(this.dotTimeout <= 0.0f && grabbed && Input.GetMouseButton(0)) {
				if(collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100)) {
				
					// Holds the drag distance from the grab point, not a velocity, until release
					// hands it to SmoothDamp.
					speed = hit.point - grabPoint;
					
					// Detech slide state
					if(slideState == MenuSlideState.None) {					
						if(Mathf.Abs(speed.x) > Mathf.Abs(speed.y)) {
							if(Mathf.Abs(speed.x) > 0.15f) {
								slideState = MenuSlideState.Horizontal;
							}
						}
						else {
							if(Mathf.Abs(speed.y) > 0.15f) {
								slideState = MenuSlideState.Vertical;
							}
						}
					}
					
					isSliding = true;
					Vector3 movedPosition = guiCamera.transform.position - localMenu.GetOffset();
					
					if(slideState == MenuSlideState.Horizontal) {
						movedPosition.x -= speed.x;
						// Beyond either end the position is pulled halfway back toward the bound;
						// with start 0, a drag to -4 gives -2.
						if(movedPosition.x < startPosition.x) {
							movedPosition.x = (movedPosition.x + startPosition.x) * 0.5f;
						}
						else if(movedPosition.x > startPosition.x + range) {
							movedPosition.x = (movedPosition.x + startPosition.x + range) * 0.5f;
						}
					}
					else if(slideState == MenuSlideState.Vertical) {
						movedPosition.y -= speed.y;
						// Vertical drags are always halved toward startPosition.y.
						movedPosition.y = (movedPosition.y + startPosition.y) * 0.5f;
					}

					// Set target
					targetPosition = movedPosition;
				}
			}
			else {
				isSliding = false;
			}
		}
		
		// Slide target
		float x = targetPosition.x;
		float y = targetPosition.y;

		// A slot is chosen only on a horizontal drag of more than 0.2 units.
		if(slideState == MenuSlideState.Horizontal && isSliding && Mathf.Abs(speed.x) > 0.2f) {
			float t = Mathf.Round((x - startPosition.x) / step);
			
			// Adjust target
			if(speed.x > 0) {
				t = Mathf.Ceil((x - startPosition.x) / step);
				t -= 1.0f;
			}
			else {
				t = Mathf.Floor((x - startPosition.x) / step);
				t += 1.0f;
			}
			
			// Clamp
			t = Mathf.Clamp(t, (float)activeSlot - 1, (float)activeSlot + 1);
			int selection = Mathf.RoundToInt(t);
			
			// Active a new world
			if(selectedSlot != selection) {

				if(MenuManager.instance.currentMenu.menuType == MenuType.SelectWorld) {
					// Worlds are looked up by their first button's intValue, which is the slot
					// index plus 1.
					MenuWorld world = GetWorld(selection + 1);

					activateUp = null;
					if(world != null) {
						MenuLight.instance.SetupLight(world.lightColor, world.lightIntensity, world.lightRange);

						// An unlocked world's first button becomes the target for an upward
						// overdrag; a locked one shows the unlock-all prompt.
						if(!world.buttons[0].locked) {
							MenuManager.instance.ShowUnlockAll(false);
							activateUp = world.buttons[0];
						} else {
							MenuManager.instance.ShowUnlockAll(true);
						}
					}

					// The sound is only queued for slots that have a dot; it plays on mouse
					// release.
					if(selection >= 0 && selection < dots.Length) {
						playSlideSfx = true;
					}

				}
				selectedSlot = selection;
				
			}
		}
		
		// Animate camera back if missed target
		if(isSliding == false) {

			Vector3 movedPosition = guiCamera.transform.position - localMenu.GetOffset();

			// Activate buttons target
			if(slideState == MenuSlideState.Horizontal) {
				// Overdrag more than 0.5 units past an end fires the matching button. Because
				// slideState is cleared at the end of this block, it fires only once.
				if(movedPosition.x < startPosition.x - 0.5f) {
					ActivateButton(activateLeft);
				}
				else if(movedPosition.x > endPosition.x + 0.5f) {
					ActivateButton(activateRight);
				}
			}
			else if(slideState == MenuSlideState.Vertical) {
				if(movedPosition.y < startPosition.y - 0.5f) {
					ActivateButton(activateDown);
				}
				else if(movedPosition.y > endPosition.y + 0.5f) {
					ActivateButton(activateUp);
				}
			}

			// Slide
			x = startPosition.x + selectedSlot * step;
			x = Mathf.Clamp(x, startPosition.x, endPosition.x);
			// Only the velocity SmoothDamp writes into speed is used; it is applied to
			// targetPosition each frame.
			Mathf.SmoothDamp(targetPosition.x, x, ref speed.x, slidingSpeed);
			targetPosition.x += speed.x * Time.deltaTime;

			y = startPosition.y;
			y = Mathf.Clamp(y, startPosition.y, endPosition.y);
			Mathf.SmoothDamp(targetPosition.y, y, ref speed.y, slidingSpeed);
			targetPosition.y += speed.y * Time.deltaTime;


			// Select dot
			int dotIdx = -1;
			// The dot lights only once the target is within 0.2 units of the slot; a slot past the
			// last dot lights the last dot.
			if(Mathf.Abs(x - targetPosition.x) <= 0.2f && dots.Length > 0 && selectedSlot >= 0) {
				dotIdx = Mathf.Clamp(selectedSlot, 0, dots.Length - 1);
				dots[dotIdx].Select(true);
			}
			
			for(int i = 0; i < dots.Length; i++) {
				if(dotIdx != i) {
					dots[i].Select(false);
				}
			}

			slideState = MenuSlideState.None;
		}
		
		// Set camera position		
		if(localMenu != null) {
			Vector3 offset = localMenu.GetOffset();
			
			// A NaN target leaves the camera where it is.
			if(!float.IsNaN(this.targetPosition.x) && !float.IsNaN(this.targetPosition.y) && !float.IsNaN(this.targetPosition.z)) {
				Vector3 position = this.targetPosition + offset;
				position.z = guiCamera.transform.position.z;
				guiCamera.transform.position = position;
			}
		}
	}
	
	private void ActivateButton(MenuButton button) {
		if(button != null) {
			MenuManager.instance.HandleButton(button, 0.0f, false);
		}
	}
	
	public Vector3 GetTargetPosition() {
		return GetTargetPosition(true);
	}

	/// <summary>
	/// GetSlotPosition also sets selectedSlot, the light and the unlock prompt, so this getter
	/// changes state. y is always the start height.
	/// </summary>
	public Vector3 GetTargetPosition(bool move_camera) {
		Vector3 target = targetPosition;
		target.x = startPosition.x + GetSlotPosition(move_camera) * step;
		target.y = startPosition.y;
		return target;
	}
	
	public void ResetPosition() {
		// Collapses start, end and target onto the current position, leaving a zero-width range.
		endPosition = targetPosition = startPosition = transform.position;
	}

	void OnFadeIn() {
		playSlideSfx = false;

		for(int i = 0; i < this.dots.Length; i++) {
			this.dots[i].Reset();
		}

		if(this.homeIcon) {
			this.homeIcon.Show(true);
		}

		// A nonzero UnlockWorld preference calls MenuManager.UnlockWorld 2 s after fade in,
		// provided this slider has worlds.
		int unlock = PlayerPrefs.GetInt("UnlockWorld", 0);
		if(unlock > 0 && worldList.Length > 0) {
			Invoke ("DelayedUnlock", 2.0f);
		}

		if(MenuManager.instance.currentMenu.menuType == MenuType.SelectWorld) {
			// Selects the slot of GameSettings.selectedWorld and, with true, moves targetPosition
			// there.
			Vector3 target = GetTargetPosition(true);
		}
	}

	void OnFadeOut() {

		ActivateSlide(false);
		selectedSlot = -1;
		targetPosition.x = guiCamera.transform.position.x;
	}
	
	private int GetSlotPosition(bool move_camera) {
		int selection = 0;
		
		// If no world's first button equals selectedWorld + 1, slot 0 is used.
		for(int i = 0; i < worldList.Length; i++) {
			if(worldList[i].buttons[0].intValue == GameSettings.instance.selectedWorld + 1) {
				selection = i;
				break;
			}
		}

		selectedSlot = selection;

		MenuWorld world = GetWorld(Mathf.RoundToInt(selection) + 1);
		activateUp = null;
		if(world != null) {
			if(!world.buttons[0].locked) {
				MenuManager.instance.ShowUnlockAll(false);
				activateUp = world.buttons[0];

			} else {
				MenuManager.instance.ShowUnlockAll(true);
			}
			MenuLight.instance.SetupLight(world.lightColor, world.lightIntensity, world.lightRange);
		}

		if(move_camera) {
			targetPosition.x = startPosition.x + selection * step;
			targetPosition.y = startPosition.y;
		}
		
		return selection;
	}
	
	/// <summary>
	/// Jumps straight to a slot, or does nothing if it is already selected. It clears all dots and
	/// queues the sound. It also blocks dragging for 0.35 s while the release branch eases the
	/// camera over.
	/// </summary>
	public void SetSlot(int slot) {
		if(this.selectedSlot == slot) {
			return;
		}

		this.selectedSlot = slot;
		this.dotTimeout = 0.35f;
		
		playSlideSfx = true;
		
		// Disable dots
		foreach(GuiDot dot in dots) {
			dot.Select(false);
		}

		MenuWorld world = GetWorld(Mathf.RoundToInt(slot) + 1);
		this.activateUp = null;
		if(world != null && !world.buttons[0].locked) {
			this.activateUp = world.buttons[0];
		}
	}

	/// <summary>
	/// Linear search by first button number; returns null when no world matches.
	/// </summary>
	MenuWorld GetWorld(int slot) {
		MenuWorld world = null;
		foreach(MenuWorld next_world in this.worldList) {
			if(next_world.buttons[0].intValue == slot) {
				world = next_world;
				break;
			}
		}
		return world;
	}

	private void DelayedUnlock() {
		MenuManager.instance.UnlockWorld();
	}
	
}
