// Stand-in for the Android native plug-in's sharing (AndroidSocialGate), local notifications
// (AndroidNotificationManager) and rate-us dialog (AndroidRateUsPopUp, AndroidDialogResult). They record what the
// game asks; the rate-us dialog stays open (AndroidRateUsPopUp.Pending) until the user answers it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidSocialGate
{
	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "")
	{
		SdkCalls.Record("AndroidSocialGate.StartShareIntent " + caption + " | " + message + " [" +
			(texture == null ? "no image" : texture.name) + "] " + packageNamePattern);
	}
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	// The notifications scheduled now: "title | message | seconds".
	public static readonly List<string> Scheduled = new List<string>();
	private int lastId;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		SdkCalls.Record("AndroidNotificationManager.ScheduleLocalNotification " + title + " | " + message + " | " + seconds);
		Scheduled.Add(title + " | " + message + " | " + seconds);
		return ++lastId;
	}

	public void CancelAllLocalNotifications()
	{
		SdkCalls.Record("AndroidNotificationManager.CancelAllLocalNotifications");
		Scheduled.Clear();
	}
}

public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class AndroidRateUsPopUp
{
	// The dialog now on screen, waiting for the user; null when none.
	public static AndroidRateUsPopUp Pending { get; private set; }

	public event Action<AndroidDialogResult> ActionComplete;
	public string Title { get; private set; }
	public string Message { get; private set; }
	public string Url { get; private set; }

	public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
	{
		SdkCalls.Record("AndroidRateUsPopUp.Create " + title + " | " + message + " | " + url + " | " + yes + " / " + later + " / " + no);
		return Pending = new AndroidRateUsPopUp { Title = title, Message = message, Url = url };
	}

	// The user's answer (for the player): RATED opens the store page, then ActionComplete follows on a later frame.
	public void Answer(AndroidDialogResult result)
	{
		if (Pending != this)
			return;
		Pending = null;
		SdkCalls.Record("AndroidRateUsPopUp answered " + result);
		if (result == AndroidDialogResult.RATED)
			Application.OpenURL(Url);
		Engine.Later(() => ActionComplete?.Invoke(result));
	}
}
