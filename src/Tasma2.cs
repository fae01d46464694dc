/*
 * Runs a conveyor belt: rigidbodies that enter its trigger are moved along +x on each physics
 * step, while the belt textures scroll and the wheels turn to match. The current speed eases
 * toward a target speed in FixedUpdate. LateUpdate and FixedUpdate both do nothing while the speed
 * is near zero or the game is paused. Activate and OnActivate switch the target between Predkosc
 * and zero, and start or stop the parent's AudioSource.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tasma2 : MonoBehaviour {
	public float 			Predkosc = 2;
    public GameObject       tasmaTop;
    public GameObject       tasmaBottom;
    public Transform[]      wheels;
    public BoxCollider      tasmaCollider;
	public bool				startOnAwake = true;
		
	// Belt animation	
	private Material	tasmaTopMaterial;
	private Material	tasmaBottomMaterial;
	private Vector2		tasmaTopOffset;
	private Vector2		tasmaBottomOffset;
	private float		tasmaTopSpeed;
	private float		tasmaBottomSpeed;
	private float		wheelsAngularSpeed; // in degrees.
	private float		targetSpeed;
	private float		speed;
	private bool 	    active;
	private AudioSource	audioSource;

    private List<Rigidbody> rigidbodies;

    void Start() {
        targetSpeed     = Predkosc;
		speed 			= 0.0f;
		active 			= startOnAwake;
		
		// The parent must carry an AudioSource, because Activate plays or stops it straight away.
		audioSource 	= transform.parent.gameObject.GetComponent<AudioSource>();
		Activate(active);
		
        rigidbodies = new List<Rigidbody>();
		
		float tasmaLen;
		if (tasmaTop && tasmaTop.renderer) {
            CustomPlane plane = tasmaTop.GetComponent<CustomPlane>();
            if (plane)
            {
                plane.CreatePlane();
            }
			tasmaTopMaterial = tasmaTop.renderer.material;
		    tasmaTopOffset = tasmaTopMaterial.GetTextureOffset("_MainTex");
		    tasmaLen = tasmaTop.renderer.bounds.extents.x*2f;
		    // UV offset per world unit, -scale.x / width, so the texture moves with the carried
		    // bodies. For example, width 4 and scale 2 give -0.5, which at speed 2 shifts the
		    // offset by -1 each second.
		    tasmaTopSpeed = tasmaLen/tasmaTopMaterial.GetTextureScale("_MainTex").x;
		    tasmaTopSpeed = -1f/tasmaTopSpeed;
		}
        if (tasmaBottom && tasmaBottom.renderer)
        {
            tasmaBottomMaterial = tasmaBottom.renderer.material;
            tasmaBottomOffset   = tasmaBottomMaterial.GetTextureOffset("_MainTex");
            tasmaLen            = tasmaBottom.renderer.bounds.extents.x * 2f;
            tasmaBottomSpeed    = tasmaLen / tasmaBottomMaterial.GetTextureScale("_MainTex").x;
            tasmaBottomSpeed    = -1f / tasmaBottomSpeed;
        }
        if(wheels != null && wheels.Length > 0) {
			// Degrees per unit of belt travel: 57.29578 degrees per radian divided by the first
			// wheel's x extent, used as its radius.
			wheelsAngularSpeed = 57.29578f/wheels[0].gameObject.renderer.bounds.extents.x;
		}
    }
	
	void LateUpdate () {
		if(Mathf.Abs(speed) > Mathf.Epsilon && !GameStatusSingleplayer.instance.IsPaused()) {
			if(tasmaTopMaterial) {
				// Repeat keeps the offset in [0, 1).
				tasmaTopOffset.x = Mathf.Repeat(tasmaTopOffset.x + tasmaTopSpeed * speed * Time.deltaTime, 1.0f);
				tasmaTopMaterial.SetTextureOffset("_MainTex", tasmaTopOffset);
			}

            if (tasmaBottomMaterial)
            {
                tasmaBottomOffset.x = Mathf.Repeat(tasmaBottomOffset.x + tasmaBottomSpeed * speed * Time.deltaTime, 1.0f);
                tasmaBottomMaterial.SetTextureOffset("_MainTex", tasmaBottomOffset);
            }
			
			if(wheels.Length > 0) {
				// All wheels turn at the first wheel's rate, about their local y axis.
				Quaternion wheelRotation = Quaternion.Euler(0, wheelsAngularSpeed * speed * Time.deltaTime, 0);
				foreach (Transform wheel in wheels)
				{
					wheel.rotation = wheel.rotation * wheelRotation;
				}
			}
		}
	}

    void FixedUpdate()
    {
		// With t = 0.06, SmoothStep weights the target by about 0.0104. Going from 0 toward 2, the
		// first step gives roughly 0.021, and the remaining gap shrinks by about 1% per fixed
		// step.
		speed = Mathf.SmoothStep(speed, targetSpeed, 0.06f);
		
		if(Mathf.Abs(speed) > Mathf.Epsilon && !GameStatusSingleplayer.instance.IsPaused()) {
	        foreach (Rigidbody rb in rigidbodies)
	        {
	            if (rb)
	            {
	                // Inside FixedUpdate, Time.deltaTime returns the fixed step length; bodies
	                // destroyed while tracked fail the check above and are skipped.
	                rb.MovePosition(rb.position + Vector3.right * speed * Time.deltaTime);
	            }
			}
    	}
    }

    void OnTriggerEnter(Collider other) {
        bool found = false;
        // The duplicate check stops a body with several colliders from being moved more than once
        // per step.
        foreach (Rigidbody rb in rigidbodies)
        {
            if (rb == other.rigidbody)
            {
                found = true;
                break;
            }
        }

        if (!found)
            rigidbodies.Add(other.rigidbody);

    }

    void OnTriggerExit(Collider other)
    {
        rigidbodies.Remove(other.rigidbody);
    }
	
	void Activate (bool activate)
	{
	    active = activate;
		if(active) {
			targetSpeed = Predkosc;
			audioSource.Play();
		} else {
			targetSpeed = 0f;
			audioSource.Stop();
		}
	}
	
	void OnActivate () 
	{
	    Activate(!active);
	}
}
