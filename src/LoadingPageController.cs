/*
 * Shows a loading screen: a random character sprite and tip are drawn once, then a coroutine
 * appends the entries of loadingList one at a time to the loading text and signals OnLoadComplete
 * after the last one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using UnityEngine.UI;

public class LoadingPageController : MonoBehaviour {

	[SerializeField]
	private Image image;
	[SerializeField]
	private Text loading;
	[SerializeField]
	private Text tipsText;

	[SerializeField]
	private List<string> loadingList;
	private List<string> loadingTips = new List<string> ();
	[SerializeField]
	private List<Sprite> loadingNeets;

	[SerializeField]
	private double loadTime = 3;

	private Subject<Unit> onLoadComplele;

	public IObservable<Unit> OnLoadComplete ()
	{
		return onLoadComplele ?? (onLoadComplele = new Subject<Unit> ());
	}

	// Use this for initialization
	void Start ()
	{
		loadingTips = GameModel.TipsMessages;
		this.tipsText.text = string.Empty;
		this.loading.text = string.Empty;
		ShowLoading ();
	}

	void ShowLoading ()
	{
		// Spreads loadTime evenly over the entries, e.g. 3 seconds and 3 entries give one second
		// per step; loadingList must not be empty.
		StartCoroutine (PlayLoading ((float)loadTime / loadingList.Count, 0));
		this.image.sprite = Linker.Get<LotteryConsole> ().Lottery (loadingNeets);
		this.tipsText.text = Linker.Get<LotteryConsole>().Lottery(loadingTips);
		this.image.SetNativeSize ();
	}

	IEnumerator PlayLoading (float waitOnceTime, int startNumber)
	{
		while (true) {
			yield return new WaitForSeconds (waitOnceTime);

			loading.text += loadingList [startNumber];

			startNumber++;
			if (startNumber >= loadingList.Count) {

				// The subject is created lazily, so a subscriber must call OnLoadComplete before
				// the last step or it misses completion.
				if (onLoadComplele != null) {
					onLoadComplele.OnNext (Unit.Default);
				}
				break;
			}
		}
	}

}
