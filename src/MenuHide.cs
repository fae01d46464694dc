using UnityEngine;

public class MenuHide : MonoBehaviour {

	// Use this for initialization
	void Start () {		
		// Hides this object as soon as the scene starts.
		gameObject.SetActive(false);
	}	
}
