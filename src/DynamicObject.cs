/*
 * Registers scene objects with GameStatusSingleplayer and unregisters them once they fall below
 * its floor height, which pays their score and shows a popup. Start registers, Update watches the
 * height, and Unregister runs the OnUnregistered hook that subclasses override. Freeze and
 * Unfreeze save and restore the rigidbody's motion around a pause.
 */
using UnityEngine;

public class DynamicObject : MonoBehaviour
{
	public DynamicObjectType type;
	public bool neverUnregister;
	public int score;
	public int score2x;

	[HideInInspector]
	public bool registered;
	[HideInInspector]
	public Vector3 velocity;
	[HideInInspector]
	public Vector3 angularVelocity;
	[HideInInspector]
	public bool isKinematic;

	protected virtual void Start()
	{
		if(GameStatusSingleplayer.instance)
		{
			GameStatusSingleplayer.instance.RegisterObject(this);
		}
	}

	protected virtual void Update()
	{
		if(registered && !neverUnregister && transform.position.y < GameStatusSingleplayer.instance.floorHeight)
		{
			Unregister();
		}
	}

	public void Unregister()
	{
		if(registered && GameStatusSingleplayer.instance)
		{
			GameStatusSingleplayer.instance.UnregisterObject(this);
			// The score is paid only if UnregisterObject has cleared registered; if the status
			// left the flag set, OnUnregistered is skipped.
			if(!registered)
			{
				OnUnregistered();
			}
		}
	}

	protected virtual void OnUnregistered()
	{
		GameStatusSingleplayer.instance.AddScore(score);
		ShowScorePopup();
	}

	protected void ShowScorePopup()
	{
		GameStatusSingleplayer status = GameStatusSingleplayer.instance;
		if(score != 0 && status && status.defaultScorePopup)
		{
			GameObject popup = LevelSpawner.instance.SpawnObject(status.defaultScorePopup, status.FixScoresPosition(transform.position), Quaternion.identity);
			TextMesh text = popup.GetComponent<TextMesh>();
			if(text)
			{
				text.text = "+" + score;
			}
		}
	}

	/// <summary>
	/// Freeze must come before Unfreeze. A second Freeze while already frozen saves isKinematic as
	/// true, so Unfreeze would then leave the body kinematic.
	/// </summary>
	public void Freeze()
	{
		velocity = rigidbody.velocity;
		angularVelocity = rigidbody.angularVelocity;
		isKinematic = rigidbody.isKinematic;
		rigidbody.isKinematic = true;
	}

	public void Unfreeze()
	{
		rigidbody.isKinematic = isKinematic;
		rigidbody.velocity = velocity;
		rigidbody.angularVelocity = angularVelocity;
	}
}
