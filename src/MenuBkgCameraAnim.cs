/*
 * Moves a background camera by a fraction of the main camera's movement for a parallax effect, and
 * gives the listed objects increasing render queues.
 */
using UnityEngine;

public class MenuBkgCameraAnim : MonoBehaviour {
	public float speed = 0.1f;
	
	private Vector3 startPosition;
	private Vector3 startPositionMainCamera;
	private Transform mainCamera;
	public GameObject[] renderQueue;
	
	// Use this for initialization
	void Start () {
		startPosition = transform.position;
		// Camera.main is read only once, so the main camera must exist at Start.
		mainCamera = Camera.main.transform;
		startPositionMainCamera = mainCamera.position;
		
		if(RenderLayers.instance)
		{
			RenderLayers.instance.backgroundCamera = camera;
		}
		
		// The render queue starts at 1000 and rises by one per listed object, so later entries
		// draw on top. An object without a renderer passes its queue to its direct children only.
		int rq = 1000;
		foreach(GameObject gobjeact in renderQueue)
		{
			if(gobjeact.renderer)
			{
				gobjeact.renderer.material.renderQueue = rq;
			}
			else
			{
				foreach(Transform child in gobjeact.transform)
				{
						child.renderer.material.renderQueue = rq;
				}
			}
			rq++;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Movement is measured from the main camera's starting position.
		Vector3 camMove =  mainCamera.position - startPositionMainCamera;
		// With speed 0.1, a main camera move of 10 units moves this object 1 unit.
		transform.position = startPosition + camMove * speed;
	}
}
