/*
 * Shows or hides a back button with in and out animations; Show plays a clip only when the
 * button's active state actually changes.
 */
using UnityEngine;

public class MenuBack : MonoBehaviour {
	public AnimationClip animIn;
	public AnimationClip animOut;
	public MenuButton button;
	public Transform menuPivot;
	public Transform cameraPivot;
	public float backPositionMultipier = 0.02f;
	
	private Vector3 startPosition;
		
	void Awake()
	{
		startPosition = button.transform.localPosition;
		button.gameObject.SetActive(false);
	}
	
	public void Show(bool show)
	{
		if(show)
		{		
			if(!button.gameObject.activeSelf)
			{
				button.gameObject.SetActive(true);
				animation.clip = animIn;
				animation.Play();
			}
		}	
		else
		{
			// The out animation leaves the button active; Hide is what deactivates it.
			if(button.gameObject.activeSelf)
			{
				animation.clip = animOut;
				animation.Play();
			}
		}
	}
	
	void Hide()
	{
		button.gameObject.SetActive(false);
	}
}
