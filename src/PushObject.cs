/*
 * Push applies direction times force to the body at this object's position, if a body is set.
 */
using UnityEngine;

public class PushObject : MonoBehaviour
{
	public float force;
	public Vector3 direction = Vector3.forward;
	public Rigidbody body;
	
	
	void Push ()
	{
		if (body)
			body.AddForceAtPosition(direction * force, transform.position);
	}

}
