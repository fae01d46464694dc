using UnityEngine;
using System.Collections;

/// <summary>
/// Loading overlay: it loads the static loadLevel scene and stays alive until listeners are told
/// the level is ready.
/// </summary>
public class Loading : MonoBehaviour
{
	public Color textColor;
	public string textID;
	public GUIText guiText;
	public static string loadLevel;
	
	public static Loading instance;
	
	public static event System.Action EventLevelLoaded;

    // Use this for initialization
    void Start()
    {
    	instance = this;
    	
		guiText.material.color = textColor;
		if (textID != string.Empty) 
		{
			// The font is scaled from 32 px at 220 dpi, so 330 dpi gives 48.
			guiText.fontSize = Mathf.RoundToInt(32.0f * GameSettings.dpi/220.0f);	
			guiText.text = LocalizationManager.singleton.GetText (textID);
		}
		else
		{
			//nic nie wyswietlamy jak nie potrzeba
		}

    	// It survives the scene load so the overlay keeps covering it.
    	DontDestroyOnLoad(gameObject);

    	StartCoroutine(LoadLevel());
    }

    void OnDestroy ()
    {
    	instance = null;
    }
    
    public void LevelLoaded ()
    {
    	StartCoroutine(HideLoading());
    }
           
    IEnumerator LoadLevel()
    {
    	yield return new WaitForSeconds(0.25f);
    	
    	
    	yield return Application.LoadLevelAsync(loadLevel);
    	
    	//if level is Menu we wait in this scene until menu is properly initialized 
    	if (EventLevelLoaded != null && loadLevel.Contains("Menu"))
    	{
    		yield return 0;   		
    		EventLevelLoaded();
    		
    		yield return new WaitForSeconds(0.3f);
    		Destroy(gameObject);
    	}    	
    	//if else we wait until LevelLoaded() is called
    }
    
    IEnumerator HideLoading()
    {
    	yield return 0;
    	
    	if (EventLevelLoaded != null)
    	{
    		EventLevelLoaded();
    	}
    	
    	// The delay gives listeners time to hide the overlay before it is removed.
    	yield return new WaitForSeconds(0.3f);
    	Destroy(gameObject);    		
    }
	
}
