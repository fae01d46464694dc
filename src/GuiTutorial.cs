/*
 * Shows a tutorial plate. SelectTutorial puts the named texture on it and hangs the level's
 * tutorial prefab from the pivot, while the fade callbacks slide the plate in and turn off the
 * shadow projector that SelectTutorial turned on.
 */
using UnityEngine;

public class GuiTutorial : MonoBehaviour
{
	public GameObject plate;
	public GameObject pivot;
	
	void OnFadeIn()
	{
		gameObject.SetActiveRecursively(true);
		
		GuiTogglePlate gui_plate = pivot.GetComponent<GuiTogglePlate>();
		gui_plate.Show();
	}
	
	// Fires when menu is FadingOut
	void OnFadeOut()
	{
		MenuManager.instance.menuShadowProjector.SetActive(false);
	}
	
	public bool SelectTutorial(string texture_name)
	{
		// Loaded from Resources under Textures/Tutorials; a name that is not found gives null,
		// which the return value reports.
		Texture2D texture = (Texture2D)Resources.Load("Textures/Tutorials/" + texture_name, typeof(Texture2D));
		plate.renderer.material.mainTexture = texture;
		
		GameObject tutorial = GameStatusSingleplayer.instance.levelConfig.tutorialPrefab;
		
		if(tutorial)
		{
			MenuManager.instance.menuShadowProjector.SetActive(true);
			GameObject tutorialObject = LevelSpawner.instance.SpawnObject(tutorial);
			tutorialObject.transform.parent = pivot.transform;
			
			// Connecting the chains' spring joint to the pivot's body makes the spawned object
			// hang from the plate.
			Transform chains = tutorialObject.transform.Find("chains");
			if(chains)
			{
				SpringJoint spring = chains.gameObject.GetComponent<SpringJoint>();
				if(spring)
				{
					spring.connectedBody = pivot.rigidbody;
				}
			}
		}
		
		// Reports only whether the texture loaded; the prefab is spawned either way.
		return (texture != null);
	}
}
