/*
 * Aggregates a set of child download components into one download. It waits for the first child to
 * start, then keeps Progress as the average and SucceedCount as the sum of the children's values.
 * It also raises its own start, finished and failed signals. Finished fires only after every child
 * has signalled finished, and failed fires on the first child failure. Either one removes all
 * subscriptions until Retry builds them again.
 */
using UnityEngine;
using UniRx;
using System;
using ObdeNex.AttributeLoader;
using System.Linq;

public class Download : MonoBehaviour {
    [ChildComponents(false)]
    LevelFiveOrStartDownload[] levelFives;

    /// <summary>
    /// Each subject replays its latest signal to late subscribers, so a listener that attaches
    /// after the download began still receives it.
    /// </summary>
    ReplaySubject<Unit> start = new ReplaySubject<Unit>(1);
    ReplaySubject<Unit> finished = new ReplaySubject<Unit>(1);
    ReplaySubject<Unit> failed = new ReplaySubject<Unit>(1);
    CompositeDisposable disposable;

    IntReactiveProperty succeedCount = new IntReactiveProperty();
    public IReactiveProperty<int> SucceedCount
    {
        get { return succeedCount; }
    }

    FloatReactiveProperty progress = new FloatReactiveProperty();
    public IReactiveProperty<float> Progress
    {
        get { return progress; }
    }

    void Awake()
    {
        // Load runs before Try because Try reads levelFives, and nothing in this class assigns
        // that field.
        AttributeLoader.Load(this, true);
        Try();
    }

	void Try ()
    {
        Dispose();

        disposable = new CompositeDisposable();

        // Take(1) wires up the progress and count aggregation once per Try, on whichever child
        // starts first.
        levelFives.Select(a => a.StartAsObservable()).Merge().Take(1).Subscribe(_ => {
            levelFives.Select(levelFive => levelFive.Downloader.Progress.AsObservable()).Merge().Subscribe(__ =>
            {
                // This is the mean over the children: with three children at 1, 0.5 and 0,
                // Progress becomes 0.5.
                progress.Value = levelFives.Select(levelFive => levelFive.Downloader.Progress.Value).Sum() / levelFives.Length;
            }).AddTo(disposable);
            levelFives.Select(levelFive => levelFive.Downloader.SucceedCount.AsObservable()).Merge().Subscribe(__ => {
                succeedCount.Value = levelFives.Select(levelFive => levelFive.Downloader.SucceedCount.Value).Sum();
            }).AddTo(disposable);
            OnStart();
        }).AddTo(disposable);

        // Zip emits only once each child has signalled finished, so every child must finish before
        // OnFinished runs.
        levelFives.Select(a => a.FinishedAsObservale()).Zip().Subscribe(_ => {
            Debug.Log("Download Finished");
            OnFinished();
            Dispose();
        }).AddTo(disposable);

        levelFives.Select(a => a.FailedAsObservable()).Merge().Subscribe(_ => {
            Debug.Log("Download Failed");
            OnFailed();
            Dispose();
        }).AddTo(disposable);
    }

    public void Retry()
    {
        // Try must subscribe again before the children restart, because child signals are not
        // replayed and would otherwise be missed.
        Try();

        foreach (var levelFive in levelFives)
        {
            levelFive.Try();
        }
    }

    public AssetBundle GetAssetBundle(string name)
    {
        foreach (var levelFive in levelFives)
        {
            var assetBundle = levelFive.Downloader.GetAssetBundle(name);
            if (assetBundle != null)
            {
                return assetBundle;
            }
        }
        return null;
    }

    void Dispose()
    {
        if (disposable != null)
        {
            disposable.Dispose();
            disposable = null;
        }
    }

    void OnStart()
    {
        if (start == null)
        {
            Debug.LogError("start download is null");
        }
        if (start != null)
        {
            start.OnNext(Unit.Default);
        }
    }

    void OnFinished()
    {
        if (finished != null) {
            finished.OnNext(Unit.Default);
        }
    }

    void OnFailed()
    {
        if (failed != null) {
            failed.OnNext(Unit.Default);
        }
    }

    public IObservable<Unit> StartAsObservable()
    {
        return start ?? (start = new ReplaySubject<Unit>());
    }

    public IObservable<Unit> FinishedAsObservable()
    {
        return finished ?? (finished = new ReplaySubject<Unit>());
    }

    public IObservable<Unit> FailedAsObservable()
    {
        return failed ?? (failed = new ReplaySubject<Unit>());
    }
}
