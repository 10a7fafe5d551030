/*
 * Grows an image's width toward a fraction of a serialized maximum over several frames and
 * notifies subscribers when it arrives. RunStretchX computes the target width and sets a zero
 * target directly. Otherwise it starts the ShowBarAnimation coroutine, which waits 0.2 s and then
 * widens the bar 5 units per frame.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UniRx;


public class SliderBarConsole : MonoBehaviour {
	
	[SerializeField] private Image targetImage;
	[SerializeField] private float maxWidth;
	[SerializeField] private float maxHeight;
	private Subject<Unit> onShowed = null;

	public IObservable<Unit> OnShowed(){
		return this.onShowed ?? (this.onShowed = new Subject<Unit>());
	}

	void Start () {
		if(targetImage == null){
			Debug.LogWarning("targetimage is null");
			return;
		}
	}

	public void RunStretchX(float ShowPercent = 0.5f){
		//現在進捗度のデータからゲージをここで伸ばす
		float maxTmpWidth = ShowPercent * this.maxWidth;
		
		// Fractions above 1 are capped; e.g. 1.5 with maxWidth 200 gives 200.
		if(maxTmpWidth > maxWidth){
			maxTmpWidth = maxWidth;
		}
		
		Debug.LogWarning("exp bar width is " + maxTmpWidth);
		// A zero target is applied immediately, with no coroutine and no OnShowed notification.
		if(maxTmpWidth == 0.0f){
			this.targetImage.rectTransform.sizeDelta = new Vector2(maxTmpWidth,this.targetImage.rectTransform.rect.height);
			return;
		}
		// Started by string name, so the coroutine method must keep its name.
		this.StartCoroutine("ShowBarAnimation", maxTmpWidth);
	}

	private IEnumerator ShowBarAnimation(float width)
	{
		// Starts from the current width; e.g. from 0 toward 12 the frames set 0, 5, 10, 15, then
		// snap to 12 and notify. A bar already wider than the target snaps down on the first
		// check.
		Vector2 sizeDelta = targetImage.rectTransform.sizeDelta;
		float length = sizeDelta.x;

		yield return new WaitForSeconds(0.2F);

		while(true)
		{
			yield return null;
			if(this.targetImage.rectTransform.sizeDelta.x >= width)
			{
				targetImage.rectTransform.sizeDelta = new Vector2(width,targetImage.rectTransform.rect.height);
				if(this.onShowed != null){
					this.onShowed.OnNext(Unit.Default);
				}
				break;
			}
			targetImage.rectTransform.sizeDelta = new Vector2(length,targetImage.rectTransform.rect.height);
			length += 5f;
		}
		yield break;
	}
}
