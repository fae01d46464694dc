/*
 * Shakes the listed objects, or this object when none are listed, around the positions captured in
 * Start. StartShake arms a countdown of shakeTime seconds. Each Update passes progress from 0 to 1
 * into UpdateShake, which both runs down the countdown and moves the targets, with the offset
 * scaled by the curve.
 */
using UnityEngine;

public class PadlockChainShake : MonoBehaviour {
	
	public AnimationCurve shakeModifier;
	public Vector3 amplitude;
	public float shakeTime = 2.0f;
	public bool localSpace;
	public GameObject[] objects;
	
	private Vector3 startPosition;
	private Vector3[] startPositions;
	private float timer;

	// Use this for initialization
	void Start () 
	{
		startPosition = transform.position;
		if(objects.Length > 0)
		{
			startPositions = new Vector3[objects.Length];
			for(int i=0;i<objects.Length;i++)
			{
				startPositions[i] = objects[i].transform.position;
			}
		}
	}
	
		
	[ContextMenu("StartShake")]
	void StartShake()
	{
		timer = shakeTime;
	}
	
	void StopShake()
	{
		UpdateShake(0.0f);
		timer = 0.0f;
	}
	
	void Update () 
	{
		if(timer > 0.0f && shakeTime > 0.0f)
		{
			// With shakeTime 2 and timer 1.5, progress is 0.25 for the curve lookup.
			float normalizedTime = 1.0f - (timer / shakeTime);
			UpdateShake(normalizedTime);
		}
	}
	
	void UpdateShake(float time)
	{
		Vector3 shake = Vector3.zero;
		Vector3 pos = transform.position;
		
		timer = timer - Time.deltaTime;
		// The last call, with the timer run out, puts the objects back on their start positions.
		float blend = 1.0f;
		
		if(timer > 0.0f)
		{
			shake = Vector3.Scale(amplitude,Random.insideUnitSphere);
			shake *= shakeModifier.Evaluate(time);
			// Moving only halfway toward each new random offset damps the jitter between frames.
			blend = 0.5f;
		}
		
		if(objects.Length > 0)
		{
			if(localSpace)
			{
				for(int i=0;i<objects.Length;i++)
				{
					// The offset is rotated by each object's own rotation, so the amplitude runs
					// along that object's axes.
					pos = startPositions[i] + (objects[i].transform.rotation * shake) ;
					
					objects[i].transform.position = Vector3.Lerp(objects[i].transform.position,pos,blend);
				}
			}
			else
			{
				for(int i=0;i<objects.Length;i++)
				{
					pos = startPositions[i] + shake;
					
					objects[i].transform.position = Vector3.Lerp(objects[i].transform.position,pos,blend);
				}
			}
		}
		else
		{
			if(localSpace)
			{
				pos = startPosition + (transform.rotation * shake) ;
			}
			else
			{
				pos = startPosition + shake;
			}
			
			transform.position = Vector3.Lerp(transform.position,pos,blend);
		}
	}
	
	void MoveObject(Transform obj,Vector3 position)
	{
		obj.position = position;
	}
}
