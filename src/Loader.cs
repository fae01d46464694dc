/*
 * Runs the boot sequence at startup: it asks the platform to prompt for a review, marks the title
 * screen in PlayerPrefs, then a coroutine preloads textures, builds the font, loads scene index 1
 * and starts the menu, with short waits between steps. The object survives the scene change,
 * destroys itself at the end, and clears the static instance in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour
{
	public static Loader instance;
	public static event System.Action EventGameLaunched;
	
    // Use this for initialization
    void Start()
    {
    	instance = this;
    	DontDestroyOnLoad(gameObject);
    	
		string ratingTitleMessage = LocalizationManager.singleton.GetText ("ID_SYS_013");
		string ratingMessage = LocalizationManager.singleton.GetText ("ID_SYS_014");
		EtceteraBinding.askForReview(7, 72f, ratingTitleMessage, ratingMessage, "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=APP_STORE_ID");
			
		PlayerPrefs.SetInt("TitleScreen", 1);
    	StartCoroutine(LoadMenu());
    }

    void OnDestroy ()
    {
    	instance = null;
    }
    
    IEnumerator LoadMenu()
    {
    	yield return new WaitForSeconds(1.0f);
    	
 		//Load textures
		if (Preloader.instance != null)
		{
			Preloader.instance.Preload();
		}	
		
    	yield return new WaitForSeconds(0.5f);
    	
    	if (LocalizationManager.singleton != null)
    	{
    		LocalizationManager.singleton.BuildFont();
    	}
    	
    	yield return new WaitForSeconds(0.5f);
    			
    	// Loading scene index 1 replaces the current scene; DontDestroyOnLoad keeps this object
    	// and its coroutine running through it.
    	yield return Application.LoadLevelAsync(1);
    	yield return 0;

    	//hack: czekamy bo inaczej sie przeladuje dziwnie
    	yield return new WaitForEndOfFrame ();	
    	yield return new WaitForSeconds (0.25f);
		
    	// Raised after the new scene has had a frame and a short delay, and before the menu is
    	// started.
    	if (EventGameLaunched != null)
    	{
    		EventGameLaunched();
    	}
    	
    	yield return new WaitForSeconds(0.5f);
    			    	
    	// The menu starts only if the loaded scene provided a MenuManager.
    	if (MenuManager.instance)
    	{
    		MenuManager.instance.StartMenu();
    	}
    	
    	yield return new WaitForEndOfFrame ();	
    	Destroy(gameObject);
    }
	

}
