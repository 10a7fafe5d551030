/*
 * Wraps the ChartboostVideo on the same GameObject for rewarded videos. Show starts playback, and
 * the ChartboostVideo's completed and failed events are passed on through this class's own
 * subjects. Subscriptions to the ChartboostVideo are made once, in Awake, and AddTo(this) disposes
 * them when this GameObject is destroyed.
 */
using System;
using ObdeNex.AttributeLoader;
using UniRx;
using UnityEngine;

namespace Ad
{
    // ChartboostVideoと同じGameObjectに置いて下さい
    /// <summary>
    /// The rewarded video AdSelector plays: shows the ChartboostVideo beside it and reports a
    /// video watched to the end, or a video that could not be shown.
    /// </summary>
    public class Video : AttributeLoaderBaseBehaviour
    {
        [CurrentComponent]
        private ChartboostVideo chartboost;

        private Subject<Unit> completed;
        private Subject<Unit> failed;

        protected override void Awake()
        {
            // Must run first: it fills chartboost through [CurrentComponent], and without it the
            // subscriptions below would be made on a null field.
            base.Awake();

            // 最後まで見られた時だけ完了とする（途中で閉じたら報酬なし）
            chartboost.CompletedAsObservable()
                .Subscribe(reward =>
                {
                    Debug.Log("Video Completed " + reward);
                    this.OnCompleted();
                })
                .AddTo(this);

            chartboost.FailedAsObservable()
                .Subscribe(_ =>
                {
                    Debug.Log("Video Failed");
                    this.OnFailed();
                })
                .AddTo(this);
        }

        public void Show()
        {
            Debug.Log("Video Show");
            chartboost.Show();
        }

        private void OnCompleted()
        {
            // Until someone calls CompletedAsObservable the subject is null, so the event is
            // dropped, not buffered; a Subject also replays nothing to subscribers who join later.
            if (completed != null)
            {
                completed.OnNext(Unit.Default);
            }
        }

        private void OnFailed()
        {
            if (failed != null)
            {
                failed.OnNext(Unit.Default);
            }
        }

        public IObservable<Unit> CompletedAsObservable()
        {
            // Created on first request, so every caller shares the same subject.
            return completed ?? (completed = new Subject<Unit>());
        }

        public IObservable<Unit> FailedAsObservable()
        {
            return failed ?? (failed = new Subject<Unit>());
        }
    }
}
