/*
 * Wraps Chartboost rewarded video for one location, turning the SDK's static callbacks into UniRx
 * streams for display, close, failure, and completion with its reward amount. Handlers are
 * attached on enable and removed on disable, and they do not filter by location. Show plays only
 * when a video is already cached and otherwise reports failure. Start either auto-shows or caches,
 * depending on the two serialized flags. Subjects are created on first request, and events raised
 * before that are dropped.
 */
using System;
using ChartboostSDK;
using UniRx;
using UnityEngine;

namespace Ad
{
    public class ChartboostVideo : MonoBehaviour
    {
        [SerializeField]
        private bool autoShow;
        /// <summary>
        /// autoShow wins in Start; cacheOnStart only matters when autoShow is false.
        /// </summary>
        [SerializeField]
        private bool cacheOnStart;

        public CBLocation location = CBLocation.Default;

        /// <summary>
        /// Queries the SDK on every read, so the result can change between calls.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool isValid = Chartboost.hasRewardedVideo(location);
                Debug.Log("ChartboostVideo IsValid " + isValid + " location: " + location);
                return isValid;
            }
        }
        private Subject<Unit> display;
        private Subject<Unit> close;
        private Subject<Unit> failed;
        private Subject<int> completed;

        // 広告の表示
        public bool Show()
        {
            // Without a cached video nothing is played; the failure is raised synchronously and
            // false is returned, so FailedAsObservable subscribers can fall back.
            if (this.IsValid)
            {
                Debug.Log("ChartboostVideo Show " + location);
                Chartboost.showRewardedVideo(location);
                return true;
            }
            else
            {
                this.OnFailed();
                return false;
            }
        }

        // キャッシュ操作
        public void Cache()
        {
            Debug.Log("ChartboostVideo Cache " + location);
            // Only asks the SDK to load a video for later; a load failure arrives later through
            // DidFailToLoadRewardedVideo.
            Chartboost.cacheRewardedVideo(location);
        }

        void Start()
        {
            Debug.Log("ChartboostVideo Start");
            Chartboost.setAutoCacheAds(true);
            if (autoShow)
            {
                Show();
            }
            else if (cacheOnStart)
            {
                Cache();
            }
        }

        void OnEnable()
        {
            Debug.Log("ChartboostVideo Enable");
            Chartboost.didDisplayRewardedVideo += DidDisplayRewardedVideo; // ビデオ広告が表示された時
            Chartboost.didCloseRewardedVideo += DidCloseRewardedVideo; // ビデオ広告が閉じられた時
            Chartboost.shouldDisplayRewardedVideo += ShouldDisplayRewardedVideo; // ビデオ広告が表示される前
            Chartboost.didDismissRewardedVideo += DidDismissRewardedVideo; // ビデオ広告が閉じられた後
            Chartboost.didFailToLoadRewardedVideo += DidFailToLoadRewardedVideo; // ビデオ広告がキャッシュできなかった時
            Chartboost.didCompleteRewardedVideo += DidCompletedRewardedVideo; // ビデオ広告のビデオが完全に見られた時
        }

        /// <summary>
        /// Mirrors OnEnable so a disabled component stops reacting to the static SDK events.
        /// </summary>
        void OnDisable()
        {
            Debug.Log("ChartboostVideo Disable");
            Chartboost.didDisplayRewardedVideo -= DidDisplayRewardedVideo;
            Chartboost.didCloseRewardedVideo -= DidCloseRewardedVideo;
            Chartboost.shouldDisplayRewardedVideo -= ShouldDisplayRewardedVideo;
            Chartboost.didDismissRewardedVideo -= DidDismissRewardedVideo;
            Chartboost.didFailToLoadRewardedVideo -= DidFailToLoadRewardedVideo;
            Chartboost.didCompleteRewardedVideo -= DidCompletedRewardedVideo;
        }

        bool ShouldDisplayRewardedVideo(CBLocation location)
        {
            Debug.Log("ChartboostVideo ShouldDisplayRewardedVideo");
            return true;
        }

        /// <summary>
        /// Load failures and a Show without a cached video share the same failed stream.
        /// </summary>
        void DidFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
        {
            Debug.Log("ChartboostVideo DidFailToLoadRewardedVideo " + error.ToString());
            this.OnFailed();
        }

        void DidDismissRewardedVideo(CBLocation location)
        {
            Debug.Log("ChartboostVideo DidDismissRewardedVideo");
        }

        // 広告の表示
        void DidDisplayRewardedVideo(CBLocation location)
        {
            Debug.Log("ChartboostVideo Display");
            this.OnDisplay();
        }

        void DidCloseRewardedVideo(CBLocation location)
        {
            Debug.Log("ChartboostVideo Close");
            this.OnClose();
        }

        /// <summary>
        /// The reward amount from the SDK is passed unchanged to Completed subscribers.
        /// </summary>
        void DidCompletedRewardedVideo(CBLocation location, int reward)
        {
            Debug.Log("ChartboostVideo Completed");
            this.OnCompleted(reward);
        }

        private void OnDisplay()
        {
            if (this.display != null)
            {
                this.display.OnNext(Unit.Default);
            }
        }

        private void OnClose()
        {
            if (this.close != null)
            {
                this.close.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// Like the other raisers, this does nothing until FailedAsObservable has been requested at
        /// least once.
        /// </summary>
        private void OnFailed()
        {
            if (this.failed != null)
            {
                this.failed.OnNext(Unit.Default);
            }
        }

        private void OnCompleted(int reward)
        {
            if (this.completed != null)
            {
                this.completed.OnNext(reward);
            }
        }

        public IObservable<Unit> DisplayAsObservable()
        {
            return display ?? (display = new Subject<Unit>());
        }

        public IObservable<Unit> CloseAsObservable()
        {
            return close ?? (close = new Subject<Unit>());
        }

        public IObservable<Unit> FailedAsObservable()
        {
            return failed ?? (failed = new Subject<Unit>());
        }

        /// <summary>
        /// Carries the reward amount instead of Unit, unlike the other streams.
        /// </summary>
        public IObservable<int> CompletedAsObservable()
        {
            return completed ?? (completed = new Subject<int>());
        }
    }
}
