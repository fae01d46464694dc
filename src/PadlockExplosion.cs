/*
 * Plays the padlock's unlock sequence. Awake collects the rigidbodies of direct children. Explode
 * starts a coroutine that darkens the scene, blocks menu input, plays the animation, shakes the
 * camera, spawns the effects and blasts the children apart; it then restores input and lighting
 * and destroys the object. ScreenDarken can darken the scene earlier, and the shared screenDarken
 * flag makes the coroutine skip its own fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PadlockExplosion : MonoBehaviour {

	public GameObject unlockFx;
	public GameObject explosionFx;
	public GameObject explosionFxPivot;
	
	public float animationDelay;
	public float explosionDelay;
	public float destroyDelay;
	
	public Vector3 explosionPosition;
	public float explosionForce;
	public float explosionRadius;
	
	Rigidbody[] rigidbodies;
	CameraPivotMove cameraPivot;
	
	bool screenDarken;

	// Use this for initialization
	void Awake () 
	{
		screenDarken = false;
		MenuLight.instance.backgroundPlane.renderer.material.shader.maximumLOD = 100;
		cameraPivot = Camera.mainCamera.gameObject.GetComponent<CameraPivotMove>();
		
		List<Rigidbody> rbodies = new List<Rigidbody>();
		// Only direct children are walked, so rigidbodies deeper in the hierarchy are not thrown.
		foreach(Transform t in transform)
		{
			if(t.rigidbody)
			{
				rbodies.Add(t.rigidbody);
			}
		}
		rigidbodies = rbodies.ToArray();
		rbodies.Clear();
	}
	
	public void ScreenDarken(bool force_ambient)
	{
		if(Application.isPlaying)
		{
			screenDarken = true;
			MenuLight.instance.backgroundPlane.renderer.material.shader.maximumLOD = 50;
			// Both branches fade in the same way except for the second FadeInAmbient argument,
			// which is 0 instead of 3.
			if(force_ambient)
			{
				MenuManager.instance.cameraFX.FadeInAmbient(0.5f,0.0f);
			}
			else
			{
				MenuManager.instance.cameraFX.FadeInAmbient(0.5f,3.0f);
			}
		}
	}
	
	[ContextMenu("Explode")]
	public void Explode()
	{
		if(Application.isPlaying)
		{
			StartCoroutine("ExplodeC");
		}
	}
	
	IEnumerator ExplodeC()
	{
		if(!screenDarken)
		{
			screenDarken = true;
			MenuLight.instance.backgroundPlane.renderer.material.shader.maximumLOD = 50;
			MenuManager.instance.cameraFX.FadeInAmbient(0.5f,0.5f);
		}
		
		MenuManager.instance.EnableInput(false);
		yield return new WaitForSeconds(animationDelay);
		animation.Play();
		yield return new WaitForSeconds(explosionDelay);
		
		if(cameraPivot)
		{
			cameraPivot.ShakeCamera();
		}
		
		Instantiate(unlockFx,explosionFxPivot.transform.position,Quaternion.identity);
		Instantiate(explosionFx,explosionFxPivot.transform.position,Quaternion.identity);
		
		// The blast centre is explosionPosition in local space, rotated and offset by this
		// transform, the same point the gizmo draws.
		Vector3 pos = transform.position + (transform.rotation*explosionPosition);
		
		foreach(Rigidbody r in rigidbodies)
		{
			r.interpolation = RigidbodyInterpolation.Interpolate;
			r.isKinematic = false;
			r.collider.enabled = true;
			r.AddExplosionForce(explosionForce,pos,explosionRadius);
		}
		
		// Input comes back one second after the blast, well before the destroyDelay wait and the
		// lighting reset.
		yield return new WaitForSeconds(1.0f);
		MenuManager.instance.UnlockWorldFinish();
		MenuManager.instance.EnableInput(true);
		
		MenuManager.instance.cameraFX.FadeOutAmbient(1.0f,2.0f);
		
		yield return new WaitForSeconds(destroyDelay);
		
		MenuLight.instance.backgroundPlane.renderer.material.shader.maximumLOD = 100;
		screenDarken = false;
		
		yield return 0;
		Destroy(gameObject); //self destroy
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Vector3 pos = transform.position + (transform.rotation*explosionPosition); 
		Gizmos.DrawWireSphere(pos,explosionRadius);
		Gizmos.DrawCube(pos,Vector3.one*0.1f);
	}
}
