/*
 * Turns a drag over this collider into a menu button press, one per grab. A press on the collider
 * records the grab point, and the drag fires the button for its main direction once it passes
 * activationDistance.
 */
using UnityEngine;

public class MenuDrag : MonoBehaviour
{
	public Camera guiCamera;
	public float activationDistance = 0.25f;
	
	public MenuButton activateLeft;
	public MenuButton activateRight;
	public MenuButton activateUp;
	public MenuButton activateDown;
	
	private Vector3 grabPosition;
	
	private bool grabbed;
	
	private bool playSfx;
	
	public MenuDrag()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	void Update ()
	{
		// A grab is dropped while menu input is disabled.
		if(!MenuManager.instance.IsInputEnabled())
		{
			grabbed = false;
			return;
		}
		
		
		if(Input.GetMouseButtonUp(0))
		{
			grabbed = false;
		}
		
		
		
		RaycastHit hit;
		if(Input.GetMouseButtonDown(0) && collider.Raycast(guiCamera.ScreenPointToRay(Input.mousePosition), out hit, 100))
		{
			grabbed = true;
			grabPosition = hit.point;
		}
		
		if(!grabbed)
			return;
		
		RaycastHit hitN;
		// The ray is tested against this collider only, so the drag counts only while the pointer
		// stays over it.
		if(grabbed && Input.GetMouseButton(0) && collider.Raycast(guiCamera.ScreenPointToRay(Input.mousePosition), out hitN, 100))
		{
			var toGrab = hitN.point - grabPosition;
			
			// The larger axis picks the direction; e.g. a move of (-0.3, 0.1) with the default
			// distance of 0.25 fires activateLeft.
			if(Mathf.Abs(toGrab.x) > Mathf.Abs(toGrab.y))
			{
				if(toGrab.x < -activationDistance)
				{
					ActivateButton(activateLeft);
				}
				else if(toGrab.x > activationDistance)
				{
					ActivateButton(activateRight);
				}
			}
			else
			{
				if(toGrab.y < -activationDistance)
				{
					ActivateButton(activateDown);
				}
				else if(toGrab.y > activationDistance)
				{
					ActivateButton(activateUp);
				}
			}
		}
	}
	
	void ActivateButton(MenuButton button)
	{
		if(button != null)
		{
			// Clearing grabbed stops repeat presses until a new grab; a null button leaves the
			// grab active.
			grabbed = false;
			MenuManager.instance.HandleButton(button, 0, false);
		}
		
	}
}
