using UnityEngine;
using UniRx;
using System;

/// <summary>
/// Configures and starts tweens on a target object: scale and rotation through iTween, color and
/// position through TweenColor and TweenMove components added to the target. Callers set the
/// write-only properties, then call a Play method. Each play reads the shared settings, then clears
/// the loop and ping-pong flags, so looping must be set again before every play. Scale and rotation
/// completion go out through subjects, which iTween reaches by calling methods by name on this
/// console's object.
/// </summary>
public class TweenAnimationConsole : MonoBehaviour
{
	/// <summary>
	/// Defaults are a scale factor of 1, a one-second duration, no delay and no looping. All
	/// settings but the loop flags carry over between plays.
	/// </summary>
	private float scaleMultiple = 1.0f;
    private float time = 1.0f;
    private float delay;
    private Vector3 targetPos;
    private Vector3 targetAngle = Vector3.zero;
    private Color targetColor = Color.white;
    private bool loop;
    private bool pingPong;
    private GameObject targetObject;
    private Subject<Unit> onScaleChanged;
    private Subject<Unit> rotated;

    /// <summary>
    /// These properties only set values; only the Play methods read them.
    /// </summary>
    public float ScaleMultiple
    {
        set { scaleMultiple = value; }
    }

    public float Time
    {
        set { time = value; }
    }

    public float Delay
    {
        set { delay = value; }
    }

    public Vector3 TargetPos
    {
        set { targetPos = value; }
    }
    public Vector3 TargetAngle
    {
        set { targetAngle = value; }
    }

    public bool Loop
    {
        set { loop = value; }
    }

    public bool PingPong
    {
        set { pingPong = value; }
    }
    
    public Color TargetColor
    {
        set { targetColor = value; }
    }

    public GameObject TargetObject
    {
        set { targetObject = value; }
    }
    
	public IObservable<Unit> OnScaleChanged()
    {
        return onScaleChanged ?? (onScaleChanged = new Subject<Unit>());
    }
    
    public IObservable<Unit> Rotated()
    {
        return rotated ?? (rotated = new Subject<Unit>());
    }

    public void PlayScaleAnimation(bool ResetScale = false)
    {
        // With ResetScale, the scale snaps back to 1 with no tween, and the loop flags are still
        // cleared, so a pending loop setting is discarded.
        if(ResetScale)
        {
            targetObject.transform.localScale = Vector3.one;
            // 再生時にここにくることを考慮
            ResetLoopFlag();
            return;
        }
        // The completion callback targets this console's object, where ScaleChangeCompleted is.
        iTween.ScaleTo(targetObject, iTween.Hash("scale", Vector3.one * scaleMultiple, "delay", delay, "time", time, "easeType", "easeInOutBack", "loopType", ApplyLoopType(), "oncomplete", "ScaleChangeCompleted", "oncompletetarget", gameObject));
        // Clearing after the start lets the running tween keep the loop type it began with.
        ResetLoopFlag();
    }

    public TweenColor PlayColorAnimation()
    {
        // An existing TweenColor is destroyed before a new one is added; the returned component
        // exposes ColorChanged for completion.
        if (targetObject.GetComponent<TweenColor>() != null)
        {
            Destroy(targetObject.GetComponent<TweenColor>());
        }
        var tween = targetObject.AddComponent<TweenColor>();
        tween.init(targetColor, time, delay, ApplyLoopType());
        ResetLoopFlag();
        return tween;
    }

    public TweenMove PlayMoveAnimation( bool isRectTransform = false)
    {
        // すでにTweemMoveがかかっていたらこまる
        // 繰り返しにも対応できない
        if (targetObject.GetComponent<TweenMove>() != null)
        {
            Destroy(targetObject.GetComponent<TweenMove>());
        }
        var tween = targetObject.AddComponent<TweenMove>();
        // isRectTransform chooses whether the move writes anchoredPosition3D or localPosition.
        tween.init(targetPos, time, delay, ApplyLoopType(), isRectTransform);
        ResetLoopFlag();
        return tween;
    }

    public void PlayRotationAnimation()
    {
        // targetAngle gives absolute Euler angles; RotateCompleted is looked up on this console's
        // object.
        iTween.RotateTo(targetObject, iTween.Hash("rotation", targetAngle, "delay", delay, "time", time, "loopType", ApplyLoopType(), "oncomplete", "RotateCompleted", "oncompletetarget", gameObject));
        ResetLoopFlag();
    }

    /// <summary>
    /// Color and position go back to their start values and those components remove themselves.
    /// Stopping all iTweens on the target then leaves scale and rotation where they are.
    /// </summary>
    public void DestoryTweens()
    {
        if (targetObject.GetComponent<TweenColor>() != null)
        {
            targetObject.GetComponent<TweenColor>().ResetTweenColor();
        }
        if (targetObject.GetComponent<TweenMove>() != null)
        {
            targetObject.GetComponent<TweenMove>().ResetTweenMove();
        }
        iTween.Stop(targetObject);
    }

    private iTween.LoopType ApplyLoopType(){
        // Loop wins when both flags are set: Loop=true with PingPong=true gives LoopType.loop.
        if (loop == false && pingPong == false) return iTween.LoopType.none;
        return loop ? iTween.LoopType.loop : iTween.LoopType.pingPong;
    }
    
    /// <summary>
    /// iTween calls this by its oncomplete name, so renaming it silences the rotation event.
    /// </summary>
    private void RotateCompleted()
    {
         if (rotated != null)
         {
             rotated.OnNext(Unit.Default);
         }
    }

    /// <summary>
    /// Reached by name from iTween, like RotateCompleted, when a scale tween completes.
    /// </summary>
    void ScaleChangeCompleted()
    {
        if (onScaleChanged != null)
        {
            onScaleChanged.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// Time, delay, targets and scale stay in place for the next play.
    /// </summary>
    private void ResetLoopFlag()
    {
        loop = false;
        pingPong = false;
    }
}
