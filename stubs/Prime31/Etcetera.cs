// Stand-in for the Prime31 Etcetera plugin (device alerts, web view, review prompt, push registration): alerts, web
// pages and the review request are recorded and printed; the host presses an alert button with
// EtceteraManager.ClickAlertButton(text). Push registration succeeds at once with a device token.
using System;
using System.Collections.Generic;

[Flags]
public enum P31RemoteNotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

public static class EtceteraManager
{
	public static Action<string> alertButtonClickedEvent;
	public static Action<string> remoteRegistrationSucceededEvent;
	public static Action<string> remoteRegistrationFailedEvent;
	public static Action urbanAirshipRegistrationSucceededEvent;
	public static Action<string> urbanAirshipRegistrationFailedEvent;

	// Host: the player presses the button with this text on the alert shown.
	public static void ClickAlertButton(string text)
	{
		Console.WriteLine("[Etcetera] alert button pressed: " + text);
		alertButtonClickedEvent?.Invoke(text);
	}
}

public static class EtceteraBinding
{
	public static List<(string title, string message, string[] buttons)> alerts = new List<(string, string, string[])>();
	public static List<string> webPages = new List<string>();
	public static string reviewUrl;
	public static string deviceToken = "00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff";
	public static P31RemoteNotificationType enabledNotificationTypes;
	static bool urbanAirship;

	public static (string title, string message, string[] buttons) lastAlert { get { return alerts.Count > 0 ? alerts[alerts.Count - 1] : default; } }

	public static void showAlertWithTitleMessageAndButton(string title, string message, string button)
	{
		showAlertWithTitleMessageAndButtons(title, message, new[] { button });
	}

	public static void showAlertWithTitleMessageAndButtons(string title, string message, string[] buttons)
	{
		alerts.Add((title, message, buttons));
		Console.WriteLine("[Etcetera] alert \"" + title + "\" \"" + message + "\" [" + string.Join("] [", buttons) + "]");
	}

	public static void showWebPage(string url, bool showControls)
	{
		webPages.Add(url);
		Console.WriteLine("[Etcetera] web page " + url);
	}

	/// <summary>
	/// The review request is recorded at once; the launch count and hours the plugin waits for
	/// before prompting are ignored here.
	/// </summary>
	public static void askForReview(int launchesUntilPrompt, float hoursUntilFirstPrompt, string title, string message, string iTunesUrl)
	{
		reviewUrl = iTunesUrl;
		Console.WriteLine("[Etcetera] review asked: " + title);
	}

	public static void hideActivityView()
	{
	}

	public static void setUrbanAirshipCredentials(string appKey, string appSecret)
	{
		urbanAirship = true;
	}

	public static void registerForRemoteNotifcations(P31RemoteNotificationType types)
	{
		enabledNotificationTypes = types;
		Console.WriteLine("[Etcetera] registered for remote notifications: " + types);
		EtceteraManager.remoteRegistrationSucceededEvent?.Invoke(deviceToken);
		if(urbanAirship)
			EtceteraManager.urbanAirshipRegistrationSucceededEvent?.Invoke();
	}

	/// <summary>
	/// Returns exactly the types last requested, whereas on a device the user may have turned some
	/// of them off.
	/// </summary>
	public static P31RemoteNotificationType getEnabledRemoteNotificationTypes()
	{
		return enabledNotificationTypes;
	}
}
