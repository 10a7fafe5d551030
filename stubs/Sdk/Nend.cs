// Stand-in for the nend ads plug-in: NendUnityPlugin.AD's interstitial result types, and the interstitial
// component NendAdInterstitialControl (global namespace, so Ad.Interstitial reaches it without the import).
// Show reports the ad shown on a later frame; the ad stays open until the user closes it (Close).
using System;
using System.Reactive.Subjects;
using NendUnityPlugin.AD;
using UnityEngine;

namespace NendUnityPlugin.AD
{
	public enum NendAdInterstitialShowResult
	{
		AD_SHOW_SUCCESS, AD_LOAD_INCOMPLETE, AD_REQUEST_INCOMPLETE, AD_DOWNLOAD_INCOMPLETE, AD_FREQUENCY_NOT_REACHABLE, AD_SHOW_ALREADY,
	}

	public enum NendAdInterstitialClickType
	{
		DOWNLOAD, CLOSE, INFORMATION,
	}

	public class NendAdInterstitialShowEventArgs : EventArgs
	{
		public NendAdInterstitialShowResult ShowResult { get; }
		public NendAdInterstitialShowEventArgs(NendAdInterstitialShowResult result) { ShowResult = result; }
	}

	public class NendAdInterstitialClickEventArgs : EventArgs
	{
		public NendAdInterstitialClickType ClickType { get; }
		public NendAdInterstitialClickEventArgs(NendAdInterstitialClickType type) { ClickType = type; }
	}
}

public class NendAdInterstitialControl : MonoBehaviour
{
	private readonly Subject<NendAdInterstitialShowEventArgs> shown = new Subject<NendAdInterstitialShowEventArgs>();
	private readonly Subject<NendAdInterstitialClickEventArgs> clicked = new Subject<NendAdInterstitialClickEventArgs>();

	// True while an interstitial is on screen.
	public bool IsShowing { get; private set; }

	public void Show()
	{
		SdkCalls.Record("NendAdInterstitialControl.Show");
		Engine.Later(() =>
		{
			var result = IsShowing ? NendAdInterstitialShowResult.AD_SHOW_ALREADY : NendAdInterstitialShowResult.AD_SHOW_SUCCESS;
			IsShowing = true;
			shown.OnNext(new NendAdInterstitialShowEventArgs(result));
		});
	}

	// The user's close button on the shown interstitial (for the player).
	public void Close()
	{
		if (!IsShowing)
			return;
		IsShowing = false;
		Engine.Later(() => clicked.OnNext(new NendAdInterstitialClickEventArgs(NendAdInterstitialClickType.CLOSE)));
	}

	public IObservable<NendAdInterstitialShowEventArgs> ShownAsObservable() => shown;
	public IObservable<NendAdInterstitialClickEventArgs> ClickedAsObservable() => clicked;
}
