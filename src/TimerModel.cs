/*
 * Runs a countdown to a target time and publishes, through lazily created subjects, the remaining
 * time each frame and a single time-over event. A static flag allows one running timer across all
 * instances. The flag clears when the countdown ends, or when an instance holding a subscription
 * is destroyed. Nothing is pushed to a subject that has not been created, so listeners must call
 * OnTimeOver or RemainingTime first. Static helpers convert units to seconds.
 */
using UnityEngine;
using UniRx;
using System;

public class TimerModel : MonoBehaviour
{

    IDisposable timeOver;

    DateTime targetTiming;

    Subject<TimeSpan> remainingTime;

    Subject<Unit> onTimeOver;

    static bool timerRunning;

    public IObservable<Unit> OnTimeOver()
    {
        return onTimeOver ?? (onTimeOver = new Subject<Unit>());
    }

    public IObservable<TimeSpan> RemainingTime()
    {
        return remainingTime ?? (remainingTime = new Subject<TimeSpan>());
    }
    /// <summary>
    /// 生成時間、所要時間と用いたタイマー
    /// 作成時間
    /// </summary>
    /// <param name="startTiming">Start timing.</param>
    /// <param name="duration">Duration.</param>
    public void RunTimer(DateTime startTiming, double duration)
    {
        // While any instance runs a timer, a call is ignored, even with different arguments.
        if (timerRunning)
            return;
        timerRunning = true;

        targetTiming = startTiming.Add(TimeSpan.FromSeconds(duration));
        timeOver = Observable.EveryUpdate()
            .Subscribe(_ =>
            {
                // The remaining time uses UtcNow, so startTiming is expected in UTC. Example: a
                // start of 12:00:00 with duration 90 gives a target of 12:01:30.
                var leave = targetTiming - DateTime.UtcNow;
                if (remainingTime != null)
                    remainingTime.OnNext(leave);
                if (leave.TotalSeconds <= 0)
                {
                    Debug.Log("タイムカウンター終了");
                    if (onTimeOver != null)
                        onTimeOver.OnNext(Unit.Default);
                    timerRunning = false;
                    PlayClockAnimation();
                    // Disposing inside the callback stops updates after the one time-over event;
                    // AddTo also disposes it when the object is destroyed.
                    timeOver.Dispose();
                }
            }).AddTo(gameObject);
    }

    public bool CheckTimeOver(DateTime startTiming, double duration)
    {
        var elapsedTime = DateTime.UtcNow - startTiming;
        // Keeps no state. Example: started 100 seconds ago with duration 90, it returns true.
        if (elapsedTime.TotalSeconds >= duration)
        {
            return true;
        }
        return false;
    }

    void PlayClockAnimation(bool showStartAnimation = false)
    {
        Debug.Log("show clock animation");

    }

    /// <summary>
    /// A timer destroyed while it runs no longer blocks the next one.
    /// </summary>
    void OnDestroy()
    {
        if (timeOver != null)
            timerRunning = false;
    }

    public static int Seconds(int second)
    {
        return second;
    }

    public static int Minutes(int min)
    {
        return min * 60;
    }

    public static int Hours(int hour)
    {
        return hour * 60 * 60;
    }

    public static int Days(int day)
    {
        // Days(1) is 86400; the arithmetic is int, so very large counts overflow.
        return day * 60 * 60 * 24;
    }
}
