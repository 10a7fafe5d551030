/*
 * Drives one instantiated interstitial prefab from its appearance to its removal. Start waits
 * until either the Chartboost or the nend child is active, hooks nend's shown and clicked results
 * if nend is active, then starts a ten-second timeout coroutine by name. A successful nend show
 * stops the timeout and reports shown, and a failed show hands over to the video ad and destroys
 * the object. A click reports closed and destroys it. When the timeout runs out it reports shown
 * and destroys the object; for the Chartboost child that is the only handling here.
 */
using System.Collections;
using ObdeNex.AttributeLoader;
using NendUnityPlugin.AD;
using UniRx;
using System;
using UnityEngine;

namespace Ad
{
    // NendInterstitialのプレファブに紐付けて使って下さい
    public class AutoDestroyInterstitial : AttributeLoaderBaseBehaviour
    {
        private const float timeOut = 10f;

        [ChildComponent(true)]
        private ChartboostInterstitial chartboost;
        [ChildComponent(true)]
        private NendAdInterstitialControl nend;
        private Subject<Unit> close;
        private Subject<Unit> show;

        private IEnumerator Start()
        {
            Debug.Log("@@@ AutoDestroyInterstitial Wait Start");
            // Loops until at least one child becomes active; if neither ever does, the coroutine
            // never moves on and no timeout starts.
            while (!chartboost.gameObject.activeSelf && !nend.gameObject.activeSelf)
            {
                yield return null;
            }
            Debug.Log("@@@ AutoDestroyInterstitial Wait End");

            // nendのみハンドルして下さい
            if (nend.gameObject.activeSelf)
            {
                Debug.Log("@@@ AutoDestroyInterstitial Set Nend");
                nend.ShownAsObservable()
                    .Subscribe(args =>
                    {
                        Debug.Log("@@@ AutoDestroyInterstitial Nend AdShown " + args.ShowResult);
                        if (args.ShowResult == NendAdInterstitialShowResult.AD_SHOW_SUCCESS)
                        {
                            Debug.LogError("*****nend show success");
                            // The object is kept after a successful show; with the timeout
                            // stopped, only a click or its owner removes it.
                            this.HandleOnInterstitialDidShow(this, args);
                        }
                        else
                        {
                            Debug.LogError("*****nend show failed");
                            // The coroutine was started by name, so it must also be stopped by
                            // name; on failure the video ad is used instead and this object goes.
                            StopCoroutine("TimeOut");
                            Linker.Get<AdSelector>().ShowOnlyVideoAd();
                            Destroy(this.gameObject);
                        }
                    })
                    .AddTo(this);

                nend.ClickedAsObservable()
                    .Subscribe(args =>
                    {
                        Debug.Log("@@@ AutoDestroyInterstitial Nend AdClicked " + args.ClickType);
                        // A click on the nend ad is treated as closing it.
                        this.HandleOnInterstitialFinished(this, args);
                    })
                    .AddTo(this);
            }

            StartCoroutine("TimeOut");
        }

        // nendの広告表示に対するハンドルが返ってこないので自前で閉じるようにした。
        private IEnumerator TimeOut()
        {
            float time = 0f;
            // One tick per second: time goes 1, 2, … 10, so the object gives up after about ten
            // seconds.
            while (time < timeOut)
            {
                yield return new WaitForSeconds(1f);
                time++;
                Debug.Log("@@@ AutoDestroyInterstitial Show Wait " + time);
            }
            Debug.Log("@@@ AutoDestroyInterstitial Timeout");
            // A timeout is reported as shown, not closed, so ShowAsObservable listeners cannot
            // tell it apart from a real display.
            this.OnShow();
            Destroy(this.gameObject);
        }

        // NendInterstitialControlに紐付いて動く
        private void HandleOnInterstitialDidShow(object sender, System.EventArgs e)
        {
            Debug.Log("@@@ AutoDestroyInterstitial DidShow");
            StopCoroutine("TimeOut");
            this.OnShow();
        }

        // NendInterstitialControlに紐付いて動く
        private void HandleOnInterstitialFinished(object sender, System.EventArgs e)
        {
            Debug.Log("@@@ AutoDestroyInterstitial Finished");
            this.OnClose();
            Destroy(this.gameObject);
        }

        /// <summary>
        /// The subjects exist only once someone has asked for the observable; events raised before
        /// that are dropped.
        /// </summary>
        private void OnShow()
        {
            if (show != null)
            {
                show.OnNext(Unit.Default);
            }
        }

        private void OnClose()
        {
            if (close != null)
            {
                close.OnNext(Unit.Default);
            }
        }

        public IObservable<Unit> ShowAsObservable()
        {
            return show ?? (show = new Subject<Unit>());
        }

        public IObservable<Unit> CloseAsObservable()
        {
            return close ?? (close = new Subject<Unit>());
        }
    }
}
