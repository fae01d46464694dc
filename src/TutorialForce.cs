/*
 * After delay seconds, pushes the assigned body with one impulse of the given strength along the
 * normalized direction.
 */
using UnityEngine;

public class TutorialForce : MonoBehaviour
{
	public Rigidbody body;
	public Vector3 forceDir;
	public float force;
	public float delay;

	void Start()
	{
		Invoke("Impulse", delay);
	}

	void Impulse()
	{
		forceDir = forceDir.normalized;

		if (body)
		{
			body.AddForce(forceDir * force, ForceMode.Impulse);
		}
	}
}
