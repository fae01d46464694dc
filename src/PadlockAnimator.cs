/*
 * Makes a padlock swing as the main camera moves. In each physics step within 10 units of the
 * camera, with z ignored, it pushes the rigidbody at an anchor point with a force that follows the
 * camera's speed. Beyond that range it turns the body kinematic and hides it. Start briefly makes
 * the body non-kinematic to sync it with its transform.
 */
using UnityEngine;

public class PadlockAnimator : MonoBehaviour {
	
	public float forceMultiplier = 1.0f;
	public float forceMax = 1000.0f;
	
	public float forceRandomMin = 0.9f;
	public float forceRandomMax = 1.1f;
	
	public Vector3 anchor;
	
	public bool freezePositionX = false;
	public bool freezePositionY = false;
	public bool freezePositionZ = false;
	
	Camera guiCamera;
	Vector3 prevPosition;
	float prevTime;
	

	// Use this for initialization
	void Start () 
	{
		guiCamera = Camera.main;
		prevPosition = guiCamera.transform.position;
		prevTime = Time.time;
		
		rigidbody.isKinematic = false;
		rigidbody.MovePosition(transform.position);
		rigidbody.MoveRotation(transform.rotation);
		rigidbody.isKinematic = true;
	}
	
	void FixedUpdate () 
	{
		Vector3 pos = guiCamera.transform.position;
		float delta = Time.deltaTime;

		Vector3 direction = pos - rigidbody.position;
		direction.z = 0.0f;

		bool activate = true;
		if(direction.magnitude > 10.0f)
		{
			activate = false;
		}
		
		if(activate)
		{
			
			if(rigidbody.isKinematic)
			{
				rigidbody.isKinematic = false;
				renderer.enabled = true;
			}
			
			if(delta > 0.0f)
			{
				direction = pos - prevPosition;
				
				// This is the camera's speed. A 0.2 unit move over a 0.02 s step gives strength
				// 10, which is then scaled by the multiplier and a random 0.9–1.1 factor and
				// capped at forceMax.
				float strength = direction.magnitude / delta;
				
				direction.Normalize();
				
				if(freezePositionX)
				{
					direction.x = 0.0f;
				}
				if(freezePositionY)
				{
					direction.y = 0.0f;
				}
				if(freezePositionZ)
				{
					direction.z = 0.0f;
				}
				
				float force = strength * forceMultiplier * Random.Range(forceRandomMin,forceRandomMax);
				force = Mathf.Min(force,forceMax);
				
				Vector3 where = transform.position + (transform.rotation*anchor);
				
				if(force > Mathf.Epsilon)
				{
					rigidbody.AddForceAtPosition(direction*force,where,ForceMode.Force);
				}
			}
		}
		else if(!rigidbody.isKinematic)
		{
			rigidbody.isKinematic = true;
			renderer.enabled = false;
		}
		
		// This is stored even while out of range, so coming back into range never reads as one
		// large jump.
		prevPosition = pos;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		
		Gizmos.DrawCube(transform.position + (transform.rotation*anchor),new Vector3(0.1f,0.1f,0.1f));
	}
}
