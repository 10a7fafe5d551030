// Stand-in for the iOS native plug-in's sharing (IOSSocialManager, ISN_Result) and local notifications
// (IOSNotificationController, ISN_LocalNotification). They record what the game asks; a post is reported done
// on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Result
{
	public bool IsSucceeded { get; }
	public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }
}

public class IOSSocialManager : ISN_Singleton<IOSSocialManager>
{
	public static event Action<ISN_Result> OnFacebookPostResult;
	public static event Action<ISN_Result> OnTwitterPostResult;
	public static event Action<ISN_Result> OnInstagramPostResult;

	public void FacebookPost(string text, string url, Texture2D texture)
	{
		SdkCalls.Record("IOSSocialManager.FacebookPost " + text + " | " + url + " [" + (texture == null ? "no image" : texture.name) + "]");
		// Here every post, Facebook or Twitter alike, reports success one frame later and nothing
		// is shared. On a device the result follows what happened in the share, so it can be a
		// failure.
		Engine.Later(() => OnFacebookPostResult?.Invoke(new ISN_Result(true)));
	}

	public void TwitterPost(string text, string url, Texture2D texture)
	{
		SdkCalls.Record("IOSSocialManager.TwitterPost " + text + " | " + url + " [" + (texture == null ? "no image" : texture.name) + "]");
		Engine.Later(() => OnTwitterPostResult?.Invoke(new ISN_Result(true)));
	}
}

public class ISN_LocalNotification
{
	public DateTime Date { get; }
	public string Message { get; }
	public bool UseSound { get; }
	public ISN_LocalNotification(DateTime time, string message, bool useSound = true)
	{
		Date = time;
		Message = message;
		UseSound = useSound;
	}
}

public class IOSNotificationController : ISN_Singleton<IOSNotificationController>
{
	// The notifications scheduled now.
	public static readonly List<ISN_LocalNotification> Scheduled = new List<ISN_LocalNotification>();

	public void ScheduleNotification(ISN_LocalNotification notification)
	{
		SdkCalls.Record("IOSNotificationController.ScheduleNotification " + notification.Date + " | " + notification.Message);
		Scheduled.Add(notification);
	}

	public void CancelAllLocalNotifications()
	{
		SdkCalls.Record("IOSNotificationController.CancelAllLocalNotifications");
		Scheduled.Clear();
	}
}
