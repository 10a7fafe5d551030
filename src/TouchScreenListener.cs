/*
 * Turns the first touch into two streams: a touch event when it begins, and, while it moves, a
 * flick value. The flick value is the horizontal distance from the start point, once that exceeds
 * 100 pixels either way. Polling runs every frame from Start until the component is destroyed.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using System;

public class TouchScreenListener : MonoBehaviour
{
	private Subject<Unit> onTouch;
	private Subject<float> onFlick;

	private Vector3 touchBeginPoint;
	private Vector3 touchEndPoint;

	public IObservable<Unit> OnTouch()
	{
		return onTouch ?? (onTouch = new Subject<Unit>());
	}

	public IObservable<float> OnFlick()
	{
		return onFlick ?? (onFlick = new Subject<float>());
	}

	void Start ()
	{
		Observable.EveryUpdate().Subscribe (_ => {
			var touchCount = Input.touches.Count(t => t.phase != TouchPhase.Canceled && t.phase != TouchPhase.Ended);
			if (touchCount >= 1) 
			{
				var touch = Input.touches.First();
				switch(touch.phase)
				{
					case TouchPhase.Began:
					touchBeginPoint = touch.position;
					Touch();
					break;
					case TouchPhase.Moved:
					touchEndPoint = touch.position;
					OnMove(touchEndPoint - touchBeginPoint);
					break;
					default:
					return;
				}
			}
	    }).AddTo(this);
	}
		
	private void Touch()
	{
		if (onTouch != null) 
		{
			onTouch.OnNext(Unit.Default);
		}
	}

	private void OnMove(Vector2 distance)
	{
		if (onFlick != null) 
		{
			var direction = distance.x;
			// The sign gives the direction. Example: a start at x=200 and a current x=350 emits
			// 150. Smaller moves emit nothing, and every Moved frame past the threshold emits
			// again.
			if (direction > 100 || direction < -100) 
			{
				Debug.Log("start flick");
				onFlick.OnNext(direction);
			}
		}
	}		
}
