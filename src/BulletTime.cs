/*
 * Slows game time for a set span. A fast ball entering the trigger launches it when the ball is a
 * powershot or no balls are on the platform, and the launch registers it with the game status.
 * Once CzasTrwania seconds pass by the game's realtimeDelta, the object destroys itself, and
 * OnDestroy unregisters it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletTime : MonoBehaviour {
	
	bool on_run = false;

	public AnimationCurve TheTime;
	public float CzasTrwania;
	private float timer = 0.0f;
	private float orginal_timescale;
	
	public bool NormalMode = true;
	public bool launchManually = false;
	public float mininumVelocity = 1.0f;
	public float randomPlay = 0.2f;
	public bool allowed = true;
	
	
	List<GameObject> balls;

	// Use this for initialization
	void Start () 
	{
		balls = new List<GameObject>();
		orginal_timescale = 1.0f;
	}	

	void Update () 
	{
		if(GameStatusSingleplayer.instance && GameStatusSingleplayer.instance.IsPaused())
		{
			return;
		}

		if(on_run==true)
		{
			timer += GameStatusSingleplayer.realtimeDelta;
			
			if(timer >= CzasTrwania)
			{
				on_run=false;
				timer=0f;
				Destroy(gameObject);
			}
		}
	}
	
	void OnDestroy()
	{
		if(GameStatusSingleplayer.instance != null)
		{
			GameStatusSingleplayer.instance.RemoveBulletTime(this);
		}
	}
	
	void OnActivate()
	{
		allowed = !allowed;
	}
	
	void OnTriggerEnter(Collider other) 
	{
		if(allowed && !launchManually)
		{
			if(other.gameObject.tag == "ball")
			{
				// A squared speed above 200 is roughly 14.1 units per second, so slower balls
				// never trigger it.
				if(other.rigidbody.velocity.sqrMagnitude > 200.0f)
				{
					Ball ball = other.gameObject.GetComponent<Ball>();
					
					bool launch = false;
					if(ball && ball.IsPowershot())
					{
						launch = true;
					}
					
					if(GameStatusSingleplayer.instance.GetBallsOnPlatform() <= 0)
					{
						launch = true;
					}
					
					if(launch)
					{
						Launch();
					}
				}
			}
		}
	}
	
	public void Launch()
	{
		on_run = true;
		timer = 0.0f;
		GameStatusSingleplayer.instance.LaunchBulletTime(this);
	}
	
	public void LaunchRandom()
	{
		if(Random.value < randomPlay)
		{
			Launch();
		}
	}

	public float GetTimeScale()
	{
		float scale = 1.0f;
		if(on_run == true)
		{
			// The curve is sampled in seconds since launch: at 0.5 s a curve value of 0.3 gives
			// scale 0.3, because orginal_timescale stays 1.
			scale = orginal_timescale * TheTime.Evaluate(timer);
		}
		
		
		return scale;
	}
}
