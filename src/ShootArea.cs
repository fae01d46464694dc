using UnityEngine;

public class ShootArea : MonoBehaviour
{
	public GameObject leftBarrier;
	public GameObject rightBarrier;
	public GameObject ballSpawnPoint;
	
	void Awake ()
	{
		float wWidth = Screen.width;
		float wHeight = Screen.height;
		
		//dostosowujemy szerokosc wg proporcji wyswietlacza
		float scale = ((wWidth/wHeight)/0.75f);
		
		float offset = 0.20f*(1.0f-scale)*4.0f;
		// Screens wider than 4:3 would give a negative offset, which is clamped so barriers never
		// move outward.
		offset = Mathf.Max(0, offset);
		
		Vector3 pos = leftBarrier.transform.position;
		pos.x += offset;
		leftBarrier.transform.position = pos;
		
		pos = rightBarrier.transform.position;
		pos.x -= offset;
		rightBarrier.transform.position = pos;

		pos = ballSpawnPoint.transform.position;
		// The spawn point's x is scaled with the screen, so a spawn point midway between the barriers
		// stays there.
		pos.x *= scale;
		ballSpawnPoint.transform.position = pos;
	}	
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("Balls"))
		{
			Ball ball = other.gameObject.GetComponent<Ball>();
			// The removed flag makes sure each ball is counted once even if it exits again.
			if (ball && !ball.removed)
			{
				ball.removed = true;	
				GameStatusSingleplayer.instance.RemoveBall();
			}
		}
	}
}
