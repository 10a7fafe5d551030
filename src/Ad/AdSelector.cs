/*
 * Decides when and which ad to show. The Start coroutine waits frame by frame until a
 * RewardBrotherController and a StatusDataRecorder exist and the recorded level reaches 3. Only
 * then does it wire the work-driven ad requests and the completion and failure handling. Requests
 * made through Show are rate-limited by showCount, while the brother and video-only entry points
 * skip the counter. Any interstitial close, video completion or editor debug close resets the
 * counter and is relayed through ShowAdCompleted.
 */
using System;
using System.Collections;
using ObdeNex.AttributeLoader;
using UniRx;
using UnityEngine;

namespace Ad
{
    public class AdSelector : AttributeLoaderBaseBehaviour
    {
        /// <summary>
        /// Static, so the one-time initCompleted signal sent while the level is still below 3 fires
        /// once per app run rather than once per instance.
        /// </summary>
        private static bool RunWorkInit = true;
        /// <summary>
        /// True once at least three requests have been counted; it starts out true because
        /// showCount starts at 3.
        /// </summary>
        public bool CanShowAd => showCount >= 3;

        [ChildComponent(false)]
        private Interstitial interstitial;
        [ChildComponent(false)]
        private Video video;

        private Subject<Unit> initCompleted;
        /// <summary>
        /// Starts at 3 so the first counted Show after start-up passes the threshold immediately;
        /// it is reset to 0 after each finished ad.
        /// </summary>
        private int showCount = 3;

        private Subject<Unit> debugClose = new Subject<Unit>();

        private Subject<Unit> showAdCompleted = new Subject<Unit>();
        public IObservable<Unit> ShowAdCompleted() {
            return showAdCompleted ?? (showAdCompleted = new Subject<Unit>());
        }
        public IObservable<Unit> InitCompleted() {
            return initCompleted ?? (initCompleted = new Subject<Unit>());
        }

        private IEnumerator Start()
        {
            Debug.Log("AdSelector phase 1");
            RewardBrotherController brother = null;
            while (brother == null)
            {
                brother = Linker.Get<RewardBrotherController>();
                yield return null;
            }

            Debug.Log("AdSelector phase 2");
            StatusDataRecorder recoder = null;
            while (recoder == null)
            {
                recoder = GameModel.Get<StatusDataRecorder>();
                yield return null;
            }

            Debug.Log("AdSelector phase 3");
            // Polls the level every frame; none of the ad wiring below exists until the level is 3
            // or higher.
            while (recoder.Level < 3)
            {
                if (RunWorkInit)
                {
                    initCompleted.OnNext(Unit.Default);
                    RunWorkInit = false;
                }
                yield return null;
            }

            Debug.Log("AdSelector phase 4");
            Debug.LogError("****** ad 1");
            WorksController.runningWork
                .Where(work => work != null)
                .Subscribe(work =>
                {
                    Debug.LogError("****** ad 2");
                    IDisposable workDialogDisposable = null;
                    // One-shot: the first ad request from each running work calls Show, then this
                    // subscription is disposed so later requests from the same work are ignored.
                    workDialogDisposable = work.OnSelectShowAd().Subscribe(_ =>
                    {
                        Show();
                        workDialogDisposable.Dispose();
                    });
                    Debug.LogError("****** ad 3");
                }).AddTo(this);

            // Completion of either ad kind resets the counter, so after an ad the next two counted
            // requests are skipped and the third shows one.
            interstitial.CloseAsObservable()
                .Merge(video.CompletedAsObservable(), debugClose)
                .Subscribe(_ =>
                {
                    Debug.Log("AdSelector Observable.Merge");
                    showCount = 0;
                    showAdCompleted.OnNext(Unit.Default);
                }).AddTo(this);

            // A failed video falls back to an interstitial by calling interstitial.Show directly,
            // which does not touch the counter.
            video.FailedAsObservable()
                .Subscribe(_ =>
                {
                    Debug.Log("AdSelector video failed. retry interstitial");
                    interstitial.Show();
                }).AddTo(this);

            Init();

            initCompleted.OnNext(Unit.Default);
        }

        public void Init()
        {
            var brother = Linker.Get<RewardBrotherController>();

            // ブラザー広告
            brother.CreateRewardBrotherAsObservable()
                .Subscribe(brotherUI =>
                {
                    Debug.Log("AdSelector CreateRewardBrotherAsObservable");
                    IDisposable brotherDisposable = null;
                    // Each created brother UI plays a video on its first click only, and the
                    // subscription is bound to that UI's lifetime.
                    brotherDisposable = brotherUI.MyBrother.OnClickiPlayAd()
                        .Subscribe(_ =>
                        {
                            Debug.LogError("****** show brother ad");
                            this.ShowBrotherAd();
                            brotherDisposable.Dispose();
                        }).AddTo(brotherUI);
                });
        }

        /// <summary>
        /// Worked example: after an ad finishes showCount is 0; the next two calls raise it to 1
        /// and 2 and return, and the third makes it 3 and reaches ShowAd. In the editor no ad is
        /// shown; debugClose drives the completion path directly, before the network check.
        /// </summary>
        private void Show(bool useCount = true, bool isWorkEnd = false)
        {
            if (Application.isEditor)
            {
                Debug.Log("AdSelector is editor");
                debugClose.OnNext(Unit.Default); // 仮実装
                return;
            }

            // Offline requests return before the counter is touched, so they do not count toward
            // the next ad.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("AdSelector network was't available");
                return;
            }

            if (useCount)
            {
                showCount++;
                if (showCount < 3)
                {
                    Debug.Log($"AdSelector count {showCount}");
                    return;
                }
            }

            Debug.LogError("****** ad 4");
            // With isWorkEnd the request is still counted, but no ad is shown.
            if (isWorkEnd)
                return;

            Debug.LogError("****** ad 5");
            ShowAd();
        }

        public void ShowBrotherAd()
        {
            video.Show();
        }

        public void ShowOnlyVideoAd()
        {
            video.Show();
        }

        private void ShowAd()
        {
            // Range(0, 100) on ints yields 0 to 99, so values 0 to 49 pick the video: an even
            // split.
            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                Debug.Log("AdSelector Video");
                video.Show();
            }
            else
            {
                interstitial.Show();
            }
        }
    }
}
