using UnityEngine;

// SwitchMaterial: changes material when activated
// Required: script on object with material

public class SwitchMaterial : MonoBehaviour {
	public GameObject	switchObject;	// Object with renderer.materials
	public GameObject	fx;				// Fx
	public bool			on;				// Start On/Off	
	public Material		materialOn;		// Material On
	public Material		materialOff;	// Material Off
	public float        delay = 0.1f;

	/// <summary>
	/// Materials are instantiated and destroyed once at load; the copies are never used, so the
	/// visible material is always the shared asset.
	/// </summary>
	void Awake () {
		Material tempMat;
		if(materialOn) {
			tempMat = (Material)Instantiate (materialOn);
			Destroy (tempMat);
		}
		if(materialOff) {
			tempMat = (Material)Instantiate (materialOff);
			Destroy (tempMat);
		}
		
		// Find a good object to put the material on
		if (materialOn && materialOff && !switchObject)
			switchObject = gameObject;

		UpdateMaterial();
	}

	// Switch object to next material
	void OnActivate() {
		// The state flips at once, but the material and effect follow only after the delay, so two
		// activations within it both read the latest state.
		on = !on;
        Invoke("Switch", delay);
    }

    void Switch()
    {
        UpdateMaterial();
		LaunchFx();
	}
	
	void UpdateMaterial() {
		if(switchObject && switchObject.renderer) {
			if(on && materialOn) {
				switchObject.renderer.material = materialOn;
				} else
			if(!on && materialOff) {
				switchObject.renderer.material = materialOff;
			}
		}
	}
	
	void LaunchFx() {
		if(fx)
			LevelSpawner.instance.SpawnObject(fx, transform.position, Quaternion.identity);
	}
}
