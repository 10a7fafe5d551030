/*
 * Starts a MultiDownloader once three conditions hold: the remote and local version lists are
 * ready, the recorded level is at least 5, and the main scene controller exists. It reports the
 * run through start, finished and failed signals. Try can be called again to rerun it, which
 * Download.Retry does for each child.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System;
using ObdeNex.AttributeLoader;

public class LevelFiveOrStartDownload : AttributeLoaderBaseBehaviour
{
    [CurrentComponent]
    MultiDownloader downloader;

    [TagComponent("")]
    RemoteVersionJson remote;

    [TagComponent("")]
    LocalVersionJson local;

    /// <summary>
    /// These are plain subjects that do not replay, so listeners must subscribe before Try runs or
    /// they miss the signal.
    /// </summary>
    Subject<Unit> start;
    Subject<Unit> finished;
    Subject<Unit> failed;

    public MultiDownloader Downloader
    {
        get { return downloader; }
    }

    IEnumerator Start()
    {
        while(!(remote.IsInitialized && local.IsInitialized))
        {
            yield return null;
        }

        // This polls every frame until the level reaches 5; below that level nothing downloads.
        while(GameModel.Get<StatusDataRecorder>().Level < 5)
        {
            yield return null;
        }
        while (Linker.Get<MainSceneController>() == null)
        {
            yield return null;
        }

        yield return Try();
        Debug.Log("LevelFiveOrStartDownload result: " + downloader.IsSucceed);
    }

    public Coroutine Try()
    {
        return StartCoroutine("TryCoroutine");
    }

    IEnumerator TryCoroutine()
    {
        OnStart();
        yield return downloader.Run();
        // The outcome is read only after Run's coroutine has completed.
        if (downloader.IsSucceed)
        {
            OnFinished();
        }
        else
        {
            OnFailed();
        }
    }

    void OnStart()
    {
        if (start != null)
        {
            start.OnNext(Unit.Default);
        }
    }

    void OnFinished()
    {
        if (finished != null)
        {
            finished.OnNext(Unit.Default);
        }
    }

    void OnFailed()
    {
        if (failed != null)
        {
            failed.OnNext(Unit.Default);
        }
    }

    public IObservable<Unit> StartAsObservable()
    {
        return start ?? (start = new Subject<Unit>());
    }

    public IObservable<Unit> FinishedAsObservale()
    {
        return finished ?? (finished = new Subject<Unit>());
    }

    public IObservable<Unit> FailedAsObservable()
    {
        return failed ?? (failed = new Subject<Unit>());
    }
}
