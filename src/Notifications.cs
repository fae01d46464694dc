/*
 * Registers the app for remote notifications (alerts, sounds and badges) with the Urban Airship
 * credentials through one of two static entry points. Both run the same registration and differ
 * only in their guard: RegisterAgainToUrbanAirShip acts only when some notification type is
 * already enabled, RegisterToUrbanAirShip only when none is.
 */
using UnityEngine;

public class Notifications : MonoBehaviour
{
	const string m_strUrbanAirshipAppKey = "URBAN_AIRSHIP_APP_KEY";
	const string m_strUrbanAirshipSecretKey = "URBAN_AIRSHIP_APP_SECRET";
	
	/// <summary>
	/// Renews the registration for an app already allowed notifications; otherwise does nothing.
	/// </summary>
	public static void RegisterAgainToUrbanAirShip()
	{
		if (IsAppInNotificationCenter())
		{
			EtceteraBinding.setUrbanAirshipCredentials (m_strUrbanAirshipAppKey, m_strUrbanAirshipSecretKey);
			EtceteraBinding.registerForRemoteNotifcations (P31RemoteNotificationType.Alert 
															| P31RemoteNotificationType.Sound 
															| P31RemoteNotificationType.Badge);
															
			Debug.Log("Rejestruje sie do UrbanAirship appKey = "+m_strUrbanAirshipAppKey);
		}
	}
	
	/// <summary>
	/// First-time registration; skipped when any notification type is enabled.
	/// </summary>
	public static void RegisterToUrbanAirShip()
	{
		if (IsAppInNotificationCenter() == false)
		{
			EtceteraBinding.setUrbanAirshipCredentials (m_strUrbanAirshipAppKey, m_strUrbanAirshipSecretKey);
			EtceteraBinding.registerForRemoteNotifcations (P31RemoteNotificationType.Alert 
															| P31RemoteNotificationType.Sound 
															| P31RemoteNotificationType.Badge);
															
			Debug.Log("Rejestruje sie do UrbanAirship appKey = "+m_strUrbanAirshipAppKey);
		}
	}
	
	public static bool IsAppInNotificationCenter()
	{	
		// Any enabled type other than None counts as registered.
		if (EtceteraBinding.getEnabledRemoteNotificationTypes() == P31RemoteNotificationType.None)
		{
			return false;
		}
		else
		{
			return true;
		}		
	}
	
}
