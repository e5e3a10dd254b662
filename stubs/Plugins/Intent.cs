// Stand-in for the share-intent plugin: what the device's share sheet and browser would get is reported on the console.
using UnityEngine;

public class Intent
{
	public static void ShareTextTwitter (string text, string url, string hashtag)
	{
		Host.Report("[share] twitter " + text + " " + url + " #" + hashtag);
	}

	public static void SendImplicitUrl (string url)
	{
		Host.Report("[url] " + url);
	}
}
