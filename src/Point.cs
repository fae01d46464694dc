/*
 * Holds one sample position flattened to 2D, with z dropped, plus its time and deltas.
 */
using UnityEngine;

public class Point {
	public Point(Vector3 p, float t, float delta_pos, float delta_time)
	{	
		pos = (Vector2)p;
		time = t;
		deltaPosition = delta_pos;
		deltaTime = delta_time;
	}
			
	public Vector2 pos;
	public double time;
	public float deltaPosition;
	public float deltaTime;
}
