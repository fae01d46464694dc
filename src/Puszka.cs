/*
 * A can: ball hits and other collisions play different sounds, and unregistering plays a destroy
 * sound before the base scoring.
 */
using UnityEngine;

public class Puszka : DynamicObject
{
	public bool isRequired = true;

	void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.CompareTag("ball"))
		{
			GameStatusSingleplayer.instance.PlayCanHitSfx(transform.position);
		}
		else
		{
			GameStatusSingleplayer.instance.PlayCanCollisionSfx(audio);
		}
	}

	protected override void OnUnregistered()
	{
		GameStatusSingleplayer.instance.PlayCanDestroySfx(transform.position);
		base.OnUnregistered();
	}
}
