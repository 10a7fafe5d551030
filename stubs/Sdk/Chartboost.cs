// Stand-in for the Chartboost ads SDK (namespace ChartboostSDK): caching, interstitials and rewarded videos.
// Answers come on a later frame; a shown ad displays, then (video: completes and) closes on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		private readonly string name;
		public CBLocation(string name) { this.name = name; }
		public override string ToString() => name;
	}

	public enum CBImpressionError
	{
		Internal, InternetUnavailable, NetworkFailure, NoAdFound,
	}

	public static class Chartboost
	{
		/// <summary>
		/// Every completed video pays this fixed amount, while the real SDK passes the reward set
		/// for the location in the Chartboost dashboard.
		/// </summary>
		private const int Reward = 1;
		private static bool autoCache;
		private static readonly HashSet<string> cachedInterstitials = new HashSet<string>();
		private static readonly HashSet<string> cachedVideos = new HashSet<string>();

		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void setAutoCacheAds(bool value)
		{
			SdkCalls.Record("Chartboost.setAutoCacheAds " + value);
			autoCache = value;
		}

		public static bool hasInterstitial(CBLocation location) => cachedInterstitials.Contains(location.ToString());
		public static bool hasRewardedVideo(CBLocation location) => cachedVideos.Contains(location.ToString());

		public static void cacheRewardedVideo(CBLocation location)
		{
			SdkCalls.Record("Chartboost.cacheRewardedVideo " + location);
			Engine.Later(() => cachedVideos.Add(location.ToString()));
		}

		// An interstitial that is not cached yet is loaded and then shown, as the SDK does.
		public static void showInterstitial(CBLocation location)
		{
			SdkCalls.Record("Chartboost.showInterstitial " + location);
			Engine.Later(() =>
			{
				// The interstitial is always found and shown here; the real SDK can report
				// didFailToLoadInterstitial, for example without a network.
				if (!Allowed(shouldDisplayInterstitial, location))
					return;
				cachedInterstitials.Remove(location.ToString());
				didDisplayInterstitial?.Invoke(location);
				Engine.Later(() =>
				{
					didCloseInterstitial?.Invoke(location);
					didDismissInterstitial?.Invoke(location);
					if (autoCache)
						cachedInterstitials.Add(location.ToString());
				});
			});
		}

		// A video that is not cached fails to load (cache it first).
		public static void showRewardedVideo(CBLocation location)
		{
			SdkCalls.Record("Chartboost.showRewardedVideo " + location);
			Engine.Later(() =>
			{
				if (!cachedVideos.Remove(location.ToString()))
				{
					didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound);
					return;
				}
				if (!Allowed(shouldDisplayRewardedVideo, location))
					return;
				didDisplayRewardedVideo?.Invoke(location);
				Engine.Later(() =>
				{
					// The video always plays to the end here, so completion is always reported; in
					// the real SDK a user who closes the video early gets no
					// didCompleteRewardedVideo.
					didCompleteRewardedVideo?.Invoke(location, Reward);
					didCloseRewardedVideo?.Invoke(location);
					didDismissRewardedVideo?.Invoke(location);
					if (autoCache)
						cacheRewardedVideo(location);
				});
			});
		}

		private static bool Allowed(Func<CBLocation, bool> should, CBLocation location)
		{
			if (should == null)
				return true;
			foreach (Func<CBLocation, bool> f in should.GetInvocationList())
				if (!f(location))
					return false;
			return true;
		}
	}
}
