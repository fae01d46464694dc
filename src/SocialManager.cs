/*
 * Handles sharing to Facebook and Twitter and Game Center sign-in as one persistent object. The
 * first instance keeps itself across scenes and subscribes to the Facebook and Twitter plugin
 * events, and any later instance destroys itself. Launch calls store the text in a static pending
 * field and open the system composer; login events retry sending it. Completion events raise the
 * static message-sent actions, and success events award cans and achievements or alerts.
 */
using UnityEngine;
	
public class SocialManager : MonoBehaviour
{
	public string[] facebookPermissions;
	public string facebookLink;
	public string facebookAndroidLink;
	public string facebookLinkToImage;
	public string facebookLoginMessageId;
	
	public string twitterAppLink;
	public string twitterAndroidAppLink;
	public string twitterLoginMessageId;
	
	public string giftLink;

	/// <summary>
	/// Static delegates that any code can assign or invoke; raised when a composer reports success,
	/// and the Twitter one also from EvTwitterAccepted.
	/// </summary>
	public static System.Action EventFacebookMessageSent;
	public static System.Action EventTwitterMessageSent;
		
	public static SocialManager singleton;
	
	/// <summary>
	/// Pending texts; null means nothing is waiting. Being static, they outlive any single
	/// instance.
	/// </summary>
	static string m_strTextToTwit;
	static string m_strTextToWall;
	
	void Awake()
	{
		//wyszukiwanie singletona
		if(singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
			
			// Only the instance that becomes the singleton subscribes, and OnDestroy unsubscribes
			// under the same check, so duplicate objects never double the handlers.
			FacebookManager.sessionOpenedEvent += EvFacebookLogged;
			FacebookManager.dialogCompletedWithUrlEvent += EvFacebookSucceededEvent;	
			FacebookManager.dialogFailedEvent += EvFacebookFailedEvent;	
			FacebookManager.facebookComposerCompletedEvent += EvFacebookComposerCompletedEvent;
			
			TwitterManager.loginSucceededEvent += EvIPHONE_TwitterLogged;
			TwitterManager.postSucceededEvent += EvIPHONE_TwitterSucceededEvent;	
			TwitterManager.postFailedEvent += EvIPHONE_TwitterFailedEvent;	
			TwitterManager.tweetSheetCompletedEvent += EvTweetSheetCompletedEvent;							
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		// Only the singleton logs out of both services and unsubscribes; destroyed duplicates
		// never subscribed.
		if(singleton == this)
		{
			if (TwitterBinding.isLoggedIn())
			{
				TwitterBinding.logout();
			}
			
			TwitterManager.loginSucceededEvent -= EvIPHONE_TwitterLogged;
			TwitterManager.postSucceededEvent -= EvIPHONE_TwitterSucceededEvent;	
			TwitterManager.postFailedEvent -= EvIPHONE_TwitterFailedEvent;	
			TwitterManager.tweetSheetCompletedEvent -= EvTweetSheetCompletedEvent;	
			
			if (FacebookBinding.isSessionValid ())
			{
				FacebookBinding.logout ();
			}
			
			FacebookManager.sessionOpenedEvent -= EvFacebookLogged;
			FacebookManager.dialogCompletedWithUrlEvent -= EvFacebookSucceededEvent;	
			FacebookManager.dialogFailedEvent -= EvFacebookFailedEvent;	
			FacebookManager.facebookComposerCompletedEvent -= EvFacebookComposerCompletedEvent;
		}
	}
	
    // Use this for initialization
    void Start()
    {
    	
    }
    
    public void LoginToGC()
    {
		// Authenticates only where Game Center reports itself available.
		if (GameCenterBinding.isGameCenterAvailable())
		{
			GameCenterBinding.authenticateLocalPlayer();
		}
	}
    
	public void LaunchFacebook(string strTextToWall)
	{
		// Stored before the reachability check, so text given while offline or without composer
		// support stays pending for a later session-opened event.
		m_strTextToWall = strTextToWall;
		
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			if(FacebookBinding.isFacebookComposerSupported())
			{
				if(FacebookBinding.canUserUseFacebookComposer() == true)
				{
					FacebookSendMessage();
				}
				else
				{
				    string[] buttonTexts = new string[1];
				    buttonTexts[0] = LocalizationManager.singleton.GetText ("ID_SYS_003");
					// The composer exists but the user cannot post, so an alert with one localized
					// button is shown instead.
					EtceteraBinding.showAlertWithTitleMessageAndButtons (LocalizationManager.singleton.GetText ("ID_SYS_024"), LocalizationManager.singleton.GetText ("ID_SYS_025"), buttonTexts);
				}
			}
		}
		else
		{
			EtceteraBinding.showAlertWithTitleMessageAndButton (LocalizationManager.singleton.GetText ("ID_SYS_001"), LocalizationManager.singleton.GetText ("ID_SYS_002"), LocalizationManager.singleton.GetText ("ID_SYS_003"));
		}
	}
		
	private void FacebookSendMessage()
	{
		if(m_strTextToWall != null)
		{
			FacebookBinding.showFacebookComposer(m_strTextToWall, facebookLinkToImage, facebookLink);
			// Cleared once shown, so a later session-opened event does not open the composer
			// again.
			m_strTextToWall = null;
		}
	}
					
	private void EvFacebookLogged()
	{
		FacebookSendMessage();
	}

	void EvFacebookSucceededEvent (string url)
	{	
		//achievement 5.0
		Achievements.instance.reportAchievement("CK3_FB1");
		//5 puszek za facebooka
		GameSettings.instance.AddTwitterCans();
	}	
	
	void EvFacebookFailedEvent (string strError)
	{
		EtceteraBinding.showAlertWithTitleMessageAndButton (LocalizationManager.singleton.GetText ("ID_SYS_006"), LocalizationManager.singleton.GetText ("ID_SYS_007"), LocalizationManager.singleton.GetText ("ID_SYS_003"));
	}

	void EvFacebookComposerCompletedEvent (bool success)
	{
		// A cancelled composer reports false and raises nothing.
		if(success && EventFacebookMessageSent != null)
			EventFacebookMessageSent();
	}
	

	public void LaunchTwitter(string strTextToTwit)
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			// Unlike Facebook, the text is stored only when online, so an offline call leaves any
			// earlier pending text unchanged.
			m_strTextToTwit = strTextToTwit;

			TwitterBinding.init("TWITTER_CONSUMER_KEY", "TWITTER_CONSUMER_SECRET");

			TwitterSendMessage();
		}
		else
		{
			EtceteraBinding.showAlertWithTitleMessageAndButton (LocalizationManager.singleton.GetText ("ID_SYS_001"), LocalizationManager.singleton.GetText ("ID_SYS_002"), LocalizationManager.singleton.GetText ("ID_SYS_003"));
		}
	}
		
	private void TwitterSendMessage()
	{
		//check is Twitter message pending to be send
		if(m_strTextToTwit != null)
		{
			// Without tweet sheet support nothing is shown, yet the text is still cleared below.
			if(TwitterBinding.isTweetSheetSupported())
			{
				if(TwitterBinding.canUserTweet() == true)
				{
					TwitterBinding.showTweetComposer(m_strTextToTwit, facebookLinkToImage, twitterAppLink);
				}
				else
				{
				    string[] buttonTexts = new string[1];
				    buttonTexts[0] = LocalizationManager.singleton.GetText ("ID_SYS_003");
					EtceteraBinding.showAlertWithTitleMessageAndButtons (LocalizationManager.singleton.GetText ("ID_SYS_026"), LocalizationManager.singleton.GetText ("ID_SYS_027"), buttonTexts);
				}	
			}
			
			// Cleared in every branch, so a later login event sends only text from a newer
			// LaunchTwitter call.
			m_strTextToTwit = null;
		}
	}

	private void EvIPHONE_TwitterLogged()
	{
		TwitterSendMessage();
	}

	private void EvIPHONE_TwitterSucceededEvent()
	{
		// Shows a localized alert with an empty title, then awards the cans.
		EtceteraBinding.showAlertWithTitleMessageAndButton ("", LocalizationManager.singleton.GetText ("ID_SYS_008"), LocalizationManager.singleton.GetText ("ID_SYS_003"));
		
		//5 puszek za twittera
		GameSettings.instance.AddTwitterCans();
	}	

	private void EvIPHONE_TwitterFailedEvent(string strError)
	{
		EtceteraBinding.showAlertWithTitleMessageAndButton (LocalizationManager.singleton.GetText ("ID_SYS_006"), LocalizationManager.singleton.GetText ("ID_SYS_007"), LocalizationManager.singleton.GetText ("ID_SYS_003"));
	}

	void EvTweetSheetCompletedEvent (bool success)
	{
		if(success && EventTwitterMessageSent != null)
			EventTwitterMessageSent();
	}	
		
	private void EvTwitterAccepted(string strTextButton)
	{
		// Acts only during a game: the achievement is reported on every call, and the pending text
		// is posted only when the pressed button's label equals the localized ID_SYS_003 text.
		if (MenuManager.isGame)
		{
			//achievement 5.1
			Achievements.instance.reportAchievement("CK3_TW1");	
		
			//user press button send
			if(strTextButton == LocalizationManager.singleton.GetText ("ID_SYS_003"))
			{
				// Listeners are notified before posting, so they hear of it whether or not the
				// post succeeds.
				if(EventTwitterMessageSent != null)
					EventTwitterMessageSent();
		
				TwitterBinding.postStatusUpdate(m_strTextToTwit);
			}	
		}
	}
}
