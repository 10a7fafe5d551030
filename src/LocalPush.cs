/*
 * Keeps local notifications in step with app focus. On pause or quit, the fixed set from
 * PushMessage is scheduled anew. On resume, all are cancelled so none fire while the app is in
 * use.
 */
using UnityEngine;

public class LocalPush : MonoBehaviour
{
    public MyLocalPushNotification localPush;

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
            ReScheduleAll();
        else
            localPush.CancelAll();
    }

    void OnApplicationQuit()
    {
        ReScheduleAll();
    }

    void ReScheduleAll()
    {
        // Cancelling first keeps repeated pauses from stacking duplicate notifications.
        localPush.CancelAll();
        foreach (var definition in PushMessage.ReadDefinitions())
            localPush.Schedule(definition.delaySeconds, definition.message, true);
    }
}
