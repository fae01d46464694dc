using UnityEngine;
using System.Collections.Generic;

public class Ball : DynamicObject
{
	// Swipe length, in inches, above which a throw is a powershot.
	public static float powerShotMargin = 0.42f;

	[HideInInspector]
	public int level;
	[HideInInspector]
	public bool thrown;
	[HideInInspector]
	public bool missed;
	[HideInInspector]
	public bool removed;
	[HideInInspector]
	public bool toxicFail;

	private bool grabbed;
	private bool powershot;
	private bool powershotHit;
	private List<Point> points = new List<Point>();

	protected override void Update()
	{
		base.Update();
		GameStatusSingleplayer status = GameStatusSingleplayer.instance;
		if(thrown || status.IsPaused())
		{
			grabbed = false;
			return;
		}

		Vector2 pos = (Vector2)Input.mousePosition;
		if(Input.touches.Length > 0)
		{
			pos = Input.GetTouch(0).position;
		}

		if(Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			grabbed = collider.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity);
			if(grabbed)
			{
				status.selectedBall = this;
				points.Clear();
				points.Add(new Point(pos, Time.realtimeSinceStartup, 0, 0));
			}
		}
		else if(grabbed)
		{
			Point last = points[points.Count - 1];
			points.Add(new Point(pos, Time.realtimeSinceStartup, Vector2.Distance(pos, last.pos), (float)(Time.realtimeSinceStartup - last.time)));
			if(!Input.GetMouseButton(0))
			{
				grabbed = false;
				Throw();
			}
		}
	}

	// The swipe from touch to release gives the direction (x sideways, upward swipe up and
	// forward) and its speed in inches per second, scaled by throwForceMult at that speed.
	void Throw()
	{
		GameStatusSingleplayer status = GameStatusSingleplayer.instance;
		Point first = points[0];
		Point last = points[points.Count - 1];
		Vector2 swipe = last.pos - first.pos;
		float time = (float)(last.time - first.time);
		if(swipe.y <= 0 || time <= 0)
			return;

		float inches = swipe.magnitude / GameSettings.dpi;
		float speed = inches / time;
		Vector3 dir = new Vector3(swipe.x, swipe.y, swipe.y).normalized;

		rigidbody.isKinematic = false;
		rigidbody.velocity = dir * speed * status.throwForceMult.Evaluate(speed);
		thrown = true;
		missed = true;
		status.PlayBallThrowSfx(transform.position);

		powershot = inches > powerShotMargin;
		if(powershot)
		{
			status.powershots++;
			Achievements.instance.PowershotsNo++;
			LevelSpawner.instance.SpawnObject(status.fxPowershotStart, transform.position, Quaternion.identity);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		GameStatusSingleplayer status = GameStatusSingleplayer.instance;
		status.PlayBallCollisionSfx(transform.position);

		DynamicObject other = collision.gameObject.GetComponent<DynamicObject>();
		if(thrown && other && other.type != DynamicObjectType.Ball)
		{
			missed = false;
			if(powershot && !powershotHit)
			{
				powershotHit = true;
				GameObject fx = GameStatusSingleplayer.gameMode == GameMode.Classic ? status.fxPowershotEndlessHit : status.fxPowershotHit;
				LevelSpawner.instance.SpawnObject(fx, transform.position, Quaternion.identity);
			}
		}
	}

	public bool IsThrown()
	{
		return thrown;
	}

	public bool IsPowershot()
	{
		return powershot;
	}

	// A ball that left the shoot area no longer counts for the balls bonus, and pops no score.
	public void PopupScore(float delay)
	{
		if(!removed)
			Invoke("ShowScorePopup", delay);
	}

	// A lost toxic ball is counted once, here, and not again when it leaves the shoot area.
	public void RemoveToxic()
	{
		toxicFail = true;
		removed = true;
		GameStatusSingleplayer.instance.RemoveBall();
		Destroy(gameObject);
	}

	// A ball's score is its bonus popup, not level score.
	protected override void OnUnregistered()
	{
	}
}
