/*
 * Holds a menu button's state and feedback. Push starts a short press that Update turns into a z
 * offset of buttonBody, and Lock mirrors the locked flag on an icon. Show and Hide forward to the
 * pivot object, and Detach drops the button as a physics body that OnDisable puts back.
 * startLocalPosition and startRotation, recorded in Awake, are the pose every reset returns to.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour
{	
	public ButtonType buttonType;
	public int intValue;
	
	public bool locked;
	
	public GameObject lockIcon;
	
	public MenuObject activateMenu;
	public AnimationClip animationClip;
	public AnimationCurve animationTimeModifier;
	
	public float delay;
	public HandleTouch handleTouch;
	public bool ignorePressAnim;
	public bool ignorePressSfx;
	
	public bool oneTime;
	
	public Transform buttonBody;
	
	public AudioClip customSfx;
	
	public GameObject pivot;
	
	private bool isShowed;
	
	private bool isKinematic; 
	
	
	private bool detached;
	
	[HideInInspector]
	public bool isSelected;	
	private float pushTimer;
	private float pushDepth;
	
	private Vector3 startLocalPosition;	
	private Quaternion startRotation;
		
	public bool backupPosition = true;
	
	public void Awake()
	{
		// A Leaderboards button takes its intValue from a MenuButton on its parent.
		if(buttonType == ButtonType.Leaderboards)
		{
			MenuButton achieve_button = transform.parent.gameObject.GetComponent<MenuButton>();
			if(achieve_button)
			{
				intValue = achieve_button.intValue;
			}
		}
		
		if(!buttonBody)
			buttonBody = transform;
		
		startLocalPosition = buttonBody.localPosition;
		startRotation = buttonBody.rotation;
		detached = false;

		AudioManager.LoadSFX(ref customSfx);
	}
	
	void Update()
	{
		// Physics moves detached buttons, so the press animation leaves them alone.
		if(detached || (pushTimer <= 0 && pushDepth <= 0))
			return;
		
		if(pushTimer > 0)
		{
			pushTimer -= Time.deltaTime;
			if(pushDepth < 1.0f)
			{
				// The Lerp step runs per frame, so press speed follows the frame rate; once the
				// 0.1 second timer runs out, the depth eases back toward 0.
				pushDepth = Mathf.Lerp(pushDepth, 1.0f, MenuManager.instance.pressAnimSpeed);
			}
		}
		else
		{
			if(pushDepth > 0.0f)
			{
				pushDepth = Mathf.Lerp(pushDepth, 0.0f, MenuManager.instance.releaseAnimSpeed);
			}
		}
		
		pushDepth = Mathf.Clamp01(pushDepth);
		
		var pos = startLocalPosition;
		// The offset is pushDepth, from 0 to 1, times pressAnimDepth from MenuManager.
		pos.z +=  pushDepth * MenuManager.instance.pressAnimDepth;
		buttonBody.localPosition = pos;
	}	
	
	void OnDisable()
	{
		// Undoes Detach: removes the body, restores the saved pose and clears locked.
		if(detached)
		{
			Destroy(rigidbody);
			transform.localPosition = startLocalPosition;
			transform.rotation = startRotation;
			detached = false;
			locked = false;
		}
		
		if(gameObject.active && rigidbody && backupPosition)
		{		
			transform.localPosition = startLocalPosition;
		}
	}
	
	public void Lock(bool val)
	{
		// Without a lock icon, the locked flag is left unchanged.
		if(lockIcon)
		{
			locked = val;
			if(locked)
				lockIcon.active = true;
			else
				lockIcon.active = false;
		}
		
	}
	
	public void Show()
	{
		if(pivot)		
			pivot.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Hide()
	{
		if(pivot)		
			pivot.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
	}
	

	
	public void Push()
	{
		pushTimer = 0.1f;
	}
	
	public void PlayCustomSfx()
	{
		// Uses the object's own AudioSource when there is one, and otherwise plays a one-shot clip
		// at the button's position.
		if(audio)
		{
			audio.enabled = true;
			audio.clip = customSfx;
			audio.Play();
		}
		else
		{
			AudioSource.PlayClipAtPoint(customSfx, transform.position);				
		}

	}
	
	
	// Detach from the board
	public void Detach()
	{
		// Runs only once until OnDisable removes the body, and it sets locked at the same time.
		if(!rigidbody)
		{						
			detached = true;
			locked = true;
			 
			gameObject.AddComponent<Rigidbody>();
			rigidbody.drag = 0;
			rigidbody.angularDrag = 0.35f;
			rigidbody.mass = 10;
			
			// Rotating the unit-circle point 90 degrees about X puts the torque in the XZ plane,
			// with a size of up to 3; the force is a random impulse of up to 10.
			var torque = (Quaternion.Euler(90,0,0) * Random.insideUnitCircle) * 3;
			var force = Random.insideUnitSphere * 10;
			
			
			rigidbody.AddTorque(torque, ForceMode.Impulse);
			rigidbody.AddForce(force, ForceMode.Impulse);
		}
	}
}
