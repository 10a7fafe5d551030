/*
 * Wraps the AppLovin interstitial. Outside the editor, Awake sets up the SDK, preloads an
 * interstitial and names this GameObject as the receiver of the SDK's string events. Incoming
 * event strings are matched by substring and turned into show, close and failure streams. Show
 * either plays the preloaded ad or reports failure.
 */
using UnityEngine;
using System;
using UniRx;

public class ApplovinController : MonoBehaviour
{
    [SerializeField]
    private string sdkKey;

    public bool IsValid => AppLovin.HasPreloadedInterstitial();

    private Subject<Unit> show; // いつ出るか分からない広告だからインスタンスを返すようにした
    private Subject<Unit> close;
    private Subject<Unit> failed;

    void Awake()
    {
        Debug.Log("ApplovinController Awake");
        if (!Application.isEditor)
        {
            AppLovin.SetSdkKey(sdkKey);
            AppLovin.InitializeSdk();
            AppLovin.PreloadInterstitial();
            // Registers this object's name as the target of the SDK's event messages, which arrive
            // at onAppLovinEventReceived below.
            AppLovin.SetUnityAdListener(gameObject.name);
        }
    }

    // 広告の表示
    public bool Show()
    {
        // Shows only when an interstitial is preloaded; otherwise it raises failure and returns
        // false.
        if (IsValid)
        {
            Debug.LogError("**** show applovin");
            Debug.Log("ApplovinController Show");
            AppLovin.ShowInterstitial();
            return true;
        }
        else
        {
            Debug.Log("ApplovinController Show invalid");
            OnFailed();
            return false;
        }
    }

    // ApplovinController.prefabとTopGameObjectの名前を同じにしないと動かない
    void onAppLovinEventReceived(string ev)
    {
        // Checks run in order and only the first match is handled; events that match none are only
        // logged.
        if (ev.Contains("DISPLAYEDINTER")) // closeしたときもeventがくるので完全に判定できている訳はない
        {
            // display	広告の表示時
            OnShow();
        }
        else if (ev.Contains("HIDDENINTER"))
        {
            // dismiss	広告の表示終了時
            OnClose();
        }
        else if (ev.Contains("LOADINTERFAILED"))
        {
            // failToReceiveAd	広告のレスポンスにエラーが返ってきた時
            OnFailed();
        }
        // ev：DISPLAYEDINTER/HIDDENINTER/LOADINTERFAILED/VIDEOS
        Debug.Log("ApplovinController " + ev);
    }

    /// <summary>
    /// Subjects are created only when an observable is requested; events before that are dropped.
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

    private void OnFailed()
    {
        if (failed != null)
        {
            failed.OnNext(Unit.Default);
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

    public IObservable<Unit> FailedAsObservable()
    {
        return failed ?? (failed = new Subject<Unit>());
    }
}
