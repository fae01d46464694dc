/*
 * Spawns balls one at a time from a queue: each Update, while requests wait and the game isn't
 * paused, it spawns the current ball prefab here, pushes it, then waits spawnDelay seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour
{
	public float spawnDelay = 0.5f;

	private Queue<string> queue = new Queue<string>();
	private float timer;

	public void Spawn(string name)
	{
		queue.Enqueue(name);
	}

	public int GetQueueSize()
	{
		return queue.Count;
	}

	public void Clear()
	{
		queue.Clear();
	}

	void Update()
	{
		GameStatusSingleplayer status = GameStatusSingleplayer.instance;
		// The countdown keeps running while the queue is empty or the game is paused, so a request
		// after a long wait spawns on the next frame.
		timer -= Time.deltaTime;
		if(queue.Count > 0 && timer <= 0 && !status.IsPaused())
		{
			queue.Dequeue();
			timer = spawnDelay;
			GameObject go = LevelSpawner.instance.SpawnObject(status.GetCurrentBallPrefab(), transform.position, Quaternion.identity);
			go.rigidbody.AddForce(status.ballSpawnForceDir.normalized * status.ballSpawnForce, ForceMode.Force);
		}
	}
}
