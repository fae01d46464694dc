// Stand-in for the Prime31 Twitter plugin (a sign-in service): the tweet sheet records its text; the host completes it
// with TwitterManager.CompleteTweetSheet(success). Availability and login are settable statics.
using System;

public static class TwitterManager
{
	public static Action loginSucceededEvent;
	public static Action postSucceededEvent;
	public static Action<string> postFailedEvent;
	public static Action<bool> tweetSheetCompletedEvent;

	// Host: the player sends (true) or cancels (false) the tweet sheet.
	public static void CompleteTweetSheet(bool success)
	{
		tweetSheetCompletedEvent?.Invoke(success);
	}
}

public static class TwitterBinding
{
	public static bool loggedIn;
	public static bool tweetSheetSupported = true;
	public static bool userCanTweet = true;
	public static string lastText;

	public static void init(string consumerKey, string consumerSecret)
	{
	}

	public static bool isLoggedIn() { return loggedIn; }

	public static void logout() { loggedIn = false; }

	public static bool isTweetSheetSupported() { return tweetSheetSupported; }

	public static bool canUserTweet() { return userCanTweet; }

	public static void showTweetComposer(string status, string imagePath, string link)
	{
		lastText = status;
		Console.WriteLine("[Twitter] tweet sheet: " + status);
	}

	public static void postStatusUpdate(string status)
	{
		lastText = status;
		Console.WriteLine("[Twitter] posted: " + status);
		TwitterManager.postSucceededEvent?.Invoke();
	}
}
