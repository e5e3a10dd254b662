/*
 * Shows and removes banner ads through static calls into a Java class. Before each display it
 * sends the key, then the position, then the size.
 */
using UnityEngine;

public class AdmobManager {
	public static AndroidJavaClass AdClass = new AndroidJavaClass("com.dalbelor.admob.PMAdUtil");

	public static void ShowAd(string api_key, string gravity="bottom", string adsize="smart_banner")
	{
		AdClass.CallStatic("setApiKey", api_key);
		AdClass.CallStatic("set_gravity", gravity);
		AdClass.CallStatic("set_adsize", adsize);
		AdClass.CallStatic("displayAds");
	}

	public static void DestroyAd()
	{
		AdClass.CallStatic("destroyAds");
	}
}
