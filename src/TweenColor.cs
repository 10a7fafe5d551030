/*
 * Tweens the color of a UI Image on the same object, from its current color to a target, through
 * iTween's per-frame value callback. It can restore the starting color and remove itself.
 * Completion goes out through a lazily created subject.
 */
using UnityEngine;
using UniRx;
using System;

public class TweenColor : MonoBehaviour
{
   private Subject<Unit> colorChanged;

    private Color originalColor;

    public IObservable<Unit> ColorChanged()
    {
        return colorChanged ?? (colorChanged = new Subject<Unit>());
    }

	// Use this for initialization
    public void init(Color TargetColor, float Times, float Delay, iTween.LoopType LoopType)
    {
        // The start color is stored here, so ResetTweenColor returns to the color from before this
        // tween began.
        originalColor = gameObject.GetComponent<UnityEngine.UI.Image>().color;
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", originalColor,
            "to", TargetColor,
            "time", Times,
            "delay", Delay,
            "loopType", LoopType,
            "onupdate", "ChangeColor",
            "onupdatetarget", gameObject,
            "oncomplete", "Completed",
            "oncompletetarget", gameObject));
	}
	
	public void ResetTweenColor()
	{
		gameObject.GetComponent<UnityEngine.UI.Image>().color = originalColor;
		Destroy(GetComponent<TweenColor>());
	}

	/// <summary>
	/// iTween calls this by name with each interpolated Color.
	/// </summary>
	private void ChangeColor(Color value)
	{
		gameObject.GetComponent<UnityEngine.UI.Image>().color = value;
	}
	
	private void Completed()
	{
		if (colorChanged != null)
		{
			colorChanged.OnNext(Unit.Default);
		}
	}
}
