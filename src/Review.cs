/*
 * Shows an Android rate-this-app popup whose rate action links to this app's store page, and
 * reports the user's choice to a callback as a string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Review
{
    /// <summary>
    /// Built on each access, so the package name is queried every time the popup is shown.
    /// </summary>
    private static string AndroidStoreURL { get { return "market://details?id=" + GetBundleIdentifier(); } }

    private static string GetBundleIdentifier()
    {
        // Asks the current Android activity for its package name through the Java bridge, which
        // needs the Android runtime.
        AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject> ("currentActivity");
        return currentActivity.Call<string> ("getPackageName");
    }

    public static void Show(string title, 
                            string message, 
                            string rateMsg, 
                            string remindMsg, 
                            string declineMsg,
                            Action<string> callback)
    {
        AndroidRateUsPopUp rateUs = AndroidRateUsPopUp.Create(title,
                                                              message,
                                                              AndroidStoreURL,
                                                              rateMsg,
                                                              remindMsg,
                                                              declineMsg);
        // The popup's result reaches the callback as its ToString text rather than as a typed
        // value.
        rateUs.ActionComplete += result => {callback(result.ToString());};
    }
}
