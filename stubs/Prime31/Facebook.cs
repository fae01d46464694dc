// Stand-in for the Prime31 Facebook plugin (a sign-in service): the composer records its text; the host completes it
// with FacebookManager.CompleteComposer(success). Availability and session are settable statics.
using System;

public static class FacebookManager
{
	public static Action sessionOpenedEvent;
	public static Action<string> dialogCompletedWithUrlEvent;
	public static Action<string> dialogFailedEvent;
	public static Action<bool> facebookComposerCompletedEvent;

	// Host: the player posts (true) or cancels (false) the composer.
	public static void CompleteComposer(bool success)
	{
		facebookComposerCompletedEvent?.Invoke(success);
	}
}

public static class FacebookBinding
{
	public static bool sessionValid;
	public static bool composerSupported = true;
	public static bool userCanUseComposer = true;
	public static string lastText;

	public static bool isSessionValid() { return sessionValid; }

	public static void logout() { sessionValid = false; }

	public static bool isFacebookComposerSupported() { return composerSupported; }

	public static bool canUserUseFacebookComposer() { return userCanUseComposer; }

	public static void showFacebookComposer(string message, string imageUrl, string link)
	{
		lastText = message;
		Console.WriteLine("[Facebook] composer: " + message);
	}
}
