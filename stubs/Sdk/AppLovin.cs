// Stand-in for the AppLovin ads SDK: preload and show an interstitial; events go by SendMessage
// ("onAppLovinEventReceived") to the listener object named in SetUnityAdListener, on later frames.
using UnityEngine;

public static class AppLovin
{
	private static bool preloaded;
	private static string listener;

	public static void SetSdkKey(string key) => SdkCalls.Record("AppLovin.SetSdkKey " + key);
	public static void InitializeSdk() => SdkCalls.Record("AppLovin.InitializeSdk");
	public static void SetUnityAdListener(string gameObjectName)
	{
		SdkCalls.Record("AppLovin.SetUnityAdListener " + gameObjectName);
		listener = gameObjectName;
	}

	public static bool HasPreloadedInterstitial() => preloaded;

	public static void PreloadInterstitial()
	{
		SdkCalls.Record("AppLovin.PreloadInterstitial");
		Engine.Later(() => { preloaded = true; Send("LOADEDINTER"); });
	}

	// Displays on a later frame, hides on the frame after, then preloads the next one.
	public static void ShowInterstitial()
	{
		SdkCalls.Record("AppLovin.ShowInterstitial");
		Engine.Later(() =>
		{
			if (!preloaded) { Send("LOADINTERFAILED"); return; }
			preloaded = false;
			Send("DISPLAYEDINTER");
			Engine.Later(() => { Send("HIDDENINTER"); PreloadInterstitial(); });
		});
	}

	private static void Send(string ev)
	{
		var target = listener == null ? null : GameObject.Find(listener);
		if (target != null)
			target.SendMessage("onAppLovinEventReceived", ev);
	}
}
