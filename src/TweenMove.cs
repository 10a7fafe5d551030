/*
 * Tweens an object's position from where it is to a target through iTween's value callback. It
 * writes either localPosition or the RectTransform's anchoredPosition3D. It can snap back to the
 * start and remove itself. Completion goes out through a lazily created subject.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class TweenMove : MonoBehaviour
{
    private Vector3 originalPos;
    private bool isRectTransform;
    private Subject<Unit> onMoved;

    public IObservable<Unit> OnMoved()
    {
        return onMoved ?? (onMoved = new Subject<Unit>());
    }

public void init(Vector3 TargetPos, float Times, float Delay, iTween.LoopType LoopType, bool isRectTransform)
{
    // The start point is read where the update writes: anchoredPosition3D in RectTransform mode.
    originalPos = isRectTransform ? gameObject.GetComponent<RectTransform>().anchoredPosition3D : gameObject.transform.localPosition;
    // Moving and ResetTweenMove both read this flag to pick which position to write.
    this.isRectTransform = isRectTransform;
    iTween.ValueTo(gameObject, iTween.Hash(
        "from", originalPos,
        "to", TargetPos,
        "time", Times,
        "delay", Delay,
        "loopType", LoopType,
        "onupdate", "Moving",
        "onupdatetarget", gameObject,
        "oncomplete", "Completed",
        "oncompletetarget", gameObject));
}

public void ResetTweenMove()
{
    // Snaps to the stored start without tweening; DestoryTweens stops the running iTween after
    // this call.
    Moving(originalPos);
    Destroy(GetComponent<TweenMove>());
}

/// <summary>
/// iTween calls this by name with each interpolated Vector3.
/// </summary>
private void Moving(Vector3 value)
{
    if (isRectTransform)
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = value;
    }
    else
    {
        gameObject.transform.localPosition = value;
    }
}

private void Completed()
{
    if (onMoved != null)
    {
        onMoved.OnNext(Unit.Default);
    }
}
}
