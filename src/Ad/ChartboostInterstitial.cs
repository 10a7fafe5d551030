/*
 * Relays the Chartboost SDK's static interstitial callbacks as instance events. Handlers are
 * attached in OnEnable and removed in OnDisable, so only enabled components receive them. They
 * ignore the location argument, so every enabled instance relays callbacks for any location. Show
 * requests the interstitial for the configured location without checking the cache, and IsValid is
 * the separate check.
 */
using UnityEngine;
using ChartboostSDK;
using System;

namespace Ad
{
    public class ChartboostInterstitial : MonoBehaviour
    {
        /// <summary>
        /// When set, Start shows the interstitial right after turning on SDK auto-caching.
        /// </summary>
        [SerializeField]
        private bool autoShow;

        public CBLocation location = CBLocation.Default;

        public event EventHandler Display;
        public event EventHandler Close;
        public event EventHandler Failed;

        public void Show()
        {
            Debug.Log("ChartboostInterstitial Show " + location);
            Chartboost.showInterstitial(location);
        }

        public bool IsValid()
        {
            bool isValid = Chartboost.hasInterstitial(location);
            Debug.Log("ChartboostInterstitial IsValid " + isValid + " location: " + location);
            return isValid;
        }

        void Start()
        {
            Debug.Log("ChartboostInterstitial Start");
            // Auto-caching is enabled on every Start, before the optional auto-show.
            Chartboost.setAutoCacheAds(true);
            if (autoShow)
            {
                Show();
            }
        }

        void OnEnable()
        {
            Debug.Log("ChartboostInterstitial Enable");
            Chartboost.didDisplayInterstitial += DidDisplayInterstitial; // 広告が表示された時
            Chartboost.didCloseInterstitial += DidCloseInterstitial; // 広告が閉じられた時
            Chartboost.shouldDisplayInterstitial += ShouldDisplayInterstitial; // 広告が表示される前
            Chartboost.didDismissInterstitial += DidDismissInterstitial; // 広告が閉じられた後
            Chartboost.didFailToLoadInterstitial += DidFailToLoadInterstitial; // 広告がキャッシュできなかった時
        }

        /// <summary>
        /// Removing the handlers matters because the SDK events are static; without it a disabled
        /// or destroyed component would keep receiving callbacks.
        /// </summary>
        void OnDisable()
        {
            Debug.Log("ChartboostInterstitial Disable");
            Chartboost.didDisplayInterstitial -= DidDisplayInterstitial;
            Chartboost.didCloseInterstitial -= DidCloseInterstitial;
            Chartboost.shouldDisplayInterstitial -= ShouldDisplayInterstitial;
            Chartboost.didDismissInterstitial -= DidDismissInterstitial;
            Chartboost.didFailToLoadInterstitial -= DidFailToLoadInterstitial;
        }

        /// <summary>
        /// Always allows the display to go ahead.
        /// </summary>
        bool ShouldDisplayInterstitial(CBLocation location)
        {
            Debug.Log("ChartboostInterstitial ShouldDisplayInterstitial");
            return true;
        }

        void DidFailToLoadInterstitial(CBLocation location, CBImpressionError error)
        {
            Debug.Log("ChartboostInterstitial DidFailToLoadInterstitial " + error.ToString());
            // An event with no subscribers is null, hence the check before raising it.
            if (this.Failed != null)
            {
                this.Failed(this, EventArgs.Empty);
            }
        }

        void DidDismissInterstitial(CBLocation location)
        {
            Debug.Log("ChartboostInterstitial DidDismissInterstitial");
        }

        // 広告の表示
        void DidDisplayInterstitial(CBLocation location)
        {
            Debug.Log("ChartboostInterstitial Display");
            if (this.Display != null)
            {
                this.Display(this, EventArgs.Empty);
            }
        }

        void DidCloseInterstitial(CBLocation location)
        {
            Debug.Log("ChartboostInterstitial Close");
            if (this.Close != null)
            {
                this.Close(this, EventArgs.Empty);
            }
        }
    }
}
