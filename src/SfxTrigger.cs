/*
 * Plays a random sound from hitAudio when something enters its trigger or collides with it; with
 * hitWithBall set, only objects tagged ball moving faster than 1 unit per second count.
 */
using UnityEngine;

public class SfxTrigger : MonoBehaviour
{
	public CustomAudioSourceData hitAudio;
	public bool hitWithBall = true;

	void Awake ()
	{
		// Ensures PlayRandom has an AudioSource to play on.
		if (!audio)
			gameObject.AddComponent<AudioSource>();
	}
	
	void OnTriggerEnter (Collider other)
	{
		bool hit = true;
		
		if (hitWithBall)
		{
			if (other.gameObject.CompareTag("ball") && other.rigidbody.velocity.sqrMagnitude > 1.0f)
			{
				hit = true;
			}
			else
			{
				hit = false;
			}
		}
		
		if (hit)
			hitAudio.PlayRandom(audio);
	}

	
	void OnCollisionEnter (Collision collision)
	{
		// Only the first contact point is used to find the other collider.
		Collider other = collision.contacts[0].otherCollider;
		bool hit = true;
		
		if (hitWithBall)
		{
			if (other.gameObject.CompareTag("ball") && other.rigidbody.velocity.sqrMagnitude > 1.0f)
			{
				hit = true;
			}
			else
			{
				hit = false;
			}
		}
		if (hit)
			hitAudio.PlayRandom(audio);
	}

	
}
