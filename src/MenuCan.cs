/*
 * Acts as a clickable physics object in the menu. A click on its collider knocks it with a random
 * impulse and a sound, and fast motion unparents it. While falling, it plays a sound once near the
 * floor and is deactivated further down.
 */
using UnityEngine;

public class MenuCan : MonoBehaviour
{
	int dynamicLayer;
	bool floor;
	
	private CustomAudioSource customAudioSource;
	
	void Awake()
	{
		dynamicLayer = 1 << LayerMask.NameToLayer("Dynamic");		
		customAudioSource = gameObject.GetComponent<CustomAudioSource>();
	}
	
	// Update is called once per frame
	void Update ()
	{		
		RaycastHit hit;
		if(Input.GetMouseButtonDown(0) && collider.Raycast(Camera.mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100))
		{
			// Subtracting the surface normal adds a push into the face that was hit; the sum is
			// then halved and scaled by a random 60 to 100.
			var direction = (rigidbody.position - Camera.mainCamera.transform.position).normalized;
			direction -= hit.normal;
			direction *= 0.5f;
			
			var force = direction * Random.Range(60.0f, 100.0f);
			
			rigidbody.AddForceAtPosition(force, hit.point, ForceMode.Impulse);
			if(customAudioSource!=null)
			{
				customAudioSource.Play();
			}
		}
		
		// Unparents once speed goes above the square root of 2, about 1.41.
		if(rigidbody.velocity.sqrMagnitude > 2.0f && transform.parent != null)
		{
			transform.parent = null;
		}
		
		
		if(rigidbody.position.y <= -40)
		{
			rigidbody.gameObject.SetActive(false);
		}
		else
		if(rigidbody.position.y <= -30)
		{
			
			// floor makes the sound play once per pass below -30, and it is reset above that
			// height.
			if(!floor && customAudioSource!=null)
			{				
				floor = true;
				customAudioSource.Play();
			}			
		}
		else
		{
			floor = false;
		}
	}
	
	public void OnCollisionEnter(Collision collision)
	{	
		if(customAudioSource!=null)
		{
			if(collision.impactForceSum.sqrMagnitude > 1)
			{
				customAudioSource.Play();
			}

		}
	}
	

}
