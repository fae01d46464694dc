/*
 * On fade-in, activates the failed screen's hierarchy and plays the plate animation.
 */
using UnityEngine;

public class GuiFailed : MonoBehaviour
{
	public GameObject plate;
	
	void Start () {
	
	}
	
	void OnFadeIn()
	{
		this.gameObject.SetActiveRecursively(true);
		plate.animation.Play();
	}
}
