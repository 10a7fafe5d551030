/*
 * Owns interstitial prefab instances as children of its own transform, so childCount tells whether
 * one is still live. Create refuses while a purchase blocks ads and skips exactly one attempt
 * after a purchase ends. If a child is left over, it clears it when that child has already shown,
 * or plays a video instead when it has not. Show goes straight to the nend control without any of
 * these checks.
 */
using System.Collections;
using ObdeNex.AttributeLoader;
using UniRx;
using System;
using UnityEngine;

namespace Ad
{
    // AutoDestroyInterstitialをシーンから呼び出すので、常にシーンに配置しておいて下さい
    // 複数呼び出しなどに対してインターシャルの連続表示を抑止する
    public class Interstitial : AttributeLoaderBaseBehaviour
    {
        [SerializeField]
        private AutoDestroyInterstitial prefab;

        private AutoDestroyInterstitial current;
        private bool show = false;
        private bool block = false;
        private bool ignoreNext = false;
        public bool Block
        {
            get
            {
                return block;
            }
            set
            {
                block = value;
                Debug.Log("@@@ Interstitial Set Block " + value);
            }
        }
        private Subject<Unit> close;

        private IEnumerator Start()
        {
            // When a purchase finishes, blocking is lifted but ignoreNext makes the next Create
            // return false, so no interstitial appears right after the purchase.
            AndroidStoreManager.FinishedAsObservable()
                .Subscribe(_ =>
                 {
                     Block = false;
                     ignoreNext = true;
                     Debug.Log("@@@ Interstitial Purchase finished");
                 })
                .AddTo(this);
            yield return null;
        }

        public void Show()
        {
            Debug.LogError("***** show inter1");
            Linker.Get<NendAdInterstitialControl>().Show();
        }

        private bool Create(AutoDestroyInterstitial prefab)
        {
            Debug.LogError("***** show inter2");
            if (this.Block)
            {
                Debug.Log("@@@ Interstitial Don't show interstitial because InAppPurchase showing");
                return false;
            }
            Debug.LogError("***** show inter3");

            // One-shot flag: it is cleared here, so only a single request is skipped.
            if (this.ignoreNext)
            {
                Debug.Log("@@@ Interstitial Don't show interstitial because InAppPurchase showing(2)");
                ignoreNext = false;
                return false;
            }
            Debug.LogError("***** show inter4");

            if (transform.childCount != 0)
            {
                // show is true only after the previous instance reported shown; such leftovers are
                // destroyed and replaced, while one still waiting to appear causes a video to play
                // instead.
                if (show)
                {
                    for (int i = transform.childCount - 1; i >= 0; i--)
                    {
                        Destroy(transform.GetChild(i).gameObject); // たまにの対策用
                    }
                    Debug.LogWarning("@@@ Interstitial Destroy child");
                }
                else
                {
                    Debug.Log("@@@ Interstitial Already");
                    Linker.Get<AdSelector>().ShowOnlyVideoAd();
                    return false;
                }
            }
            Debug.LogError("***** show inter5");

            // Reset before instantiating so the new instance has to report its own show.
            show = false;
            Debug.Log("@@@ Interstitial " + prefab.name);
            current = Instantiate(prefab);
            // Parenting under this transform is what lets the childCount checks above see live
            // instances.
            current.transform.parent = transform;

            current.ShowAsObservable()
                .Subscribe(_ =>
                {
                    show = true;
                })
                .AddTo(current);

            // Both subscriptions are tied to the instance through AddTo, so they end when it
            // destroys itself.
            current.CloseAsObservable()
                .Subscribe(_ =>
                {
                    OnClose();
                })
                .AddTo(current);
            return true; // Createできた
        }

        public void OnClose()
        {
            if (close != null)
            {
                close.OnNext(Unit.Default);
            }
        }

        public IObservable<Unit> CloseAsObservable()
        {
            return close ?? (close = new Subject<Unit>());
        }
    }
}
