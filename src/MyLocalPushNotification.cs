using UnityEngine;
using System;
using System.Runtime.InteropServices; // for iOS

public class MyLocalPushNotification : MonoBehaviour
{
    /// <summary>
    /// One platform backend for scheduling and cancelling local notifications.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Schedule specified notification.
        /// </summary>
        /// <param name="delaySeconds"> Delay seconds. </param>
        /// <param name="message"> Message. </param>
        void Schedule(int delaySeconds, string message, bool sound);

        /// <summary>
        /// Cancel all scheduled notification.
        /// </summary>
        void CancelAll();
    }

    /// <summary>
    /// LogOnlyNotification.
    /// </summary>
    public class LogNotification : INotification
    {
        /// <summary>
        /// Only logs, and only in debug builds; nothing is scheduled.
        /// </summary>
        public void Schedule(int delaySeconds, string message, bool sound)
        {
            if(Debug.isDebugBuild)
                Debug.Log("LogOnlyNotification" + " Schedule: " + "delaySeconds=" + delaySeconds + " message=" + message);
        }

        public void CancelAll()
        {
            if(Debug.isDebugBuild)
                Debug.Log("LogOnlyNotification" + " Cancel all notifications");
        }
    }

    /// <summary>
    /// iOSNotification.
    /// </summary>
    public class IOSNotification : INotification
    {
        public void Schedule(int delaySeconds, string message, bool sound)
        {
            // Turns the relative delay into an absolute local time, e.g. 86400 seconds means this
            // time tomorrow.
            var time = DateTime.Now.Add(TimeSpan.FromSeconds(delaySeconds));
            var notif = new ISN_LocalNotification(time, message, sound);
            ISN_Singleton<IOSNotificationController>.Instance.ScheduleNotification(notif);
        }

        public void CancelAll()
        {
            ISN_Singleton<IOSNotificationController>.Instance.CancelAllLocalNotifications();
        }
    }

    /// <summary>
    /// Android Notification.
    /// </summary>
    public class AndroidNotification : INotification
    {
        /// <summary>
        /// The title is fixed and the sound flag is not passed on.
        /// </summary>
        public void Schedule(int delaySeconds, string message, bool sound)
        {
            Debug.LogWarning("****** unity android local push 0");
            SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification("おそ松さん", message, delaySeconds);
            Debug.LogWarning("****** unity android local push 1");
        }
        
        /// <summary>
        /// Cancels every local notification the plugin scheduled, not only the ones from this
        /// class.
        /// </summary>
        public void CancelAll()
        {
            SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
        }
    }

    INotification notification;
    
    /// <summary>
    /// The backend of the platform; elsewhere, such as in the editor, notifications are only logged.
    /// </summary>
    void Awake()
    {
        switch (Application.platform) {
        case RuntimePlatform.IPhonePlayer:
            notification = new IOSNotification();
            break;
        case RuntimePlatform.Android:
            notification = new AndroidNotification();
            break;
        default:
            notification = new LogNotification();
            break;
        }
    }

    /// <summary>
    /// Calling this before Awake throws, because notification is still null.
    /// </summary>
    public void CancelAll()
    {
        notification.CancelAll();
    }

    /// <summary>
    /// Schedule specified notification.
    /// </summary>
    /// <param name="delaySeconds"> Delay seconds. </param>
    /// <param name="message"> Message. </param>
    public void Schedule(int delaySeconds, string message, bool sound)
    {
        notification.Schedule(delaySeconds, message, sound);
    }


}
