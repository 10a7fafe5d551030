/*
 * Downloads a list of names one at a time, each through a new Downloader component on this
 * GameObject, and keeps the successful ones by name for GetAssetBundle. Progress and SucceedCount
 * are updated after each success. The succeed, failed and cancel subjects exist only after their
 * AsObservable method is called, so events raised before that are dropped. On the first failure,
 * every Downloader on this object and its children is destroyed and the run stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using UniRx;

public class MultiDownloader : MonoBehaviour
{
    [SerializeField]
    private List<string> list;

    // 強制ダウンロード
    [SerializeField]
    private bool force = false;

    // 初期化時にダウンロードをはじめるかどうか
    [SerializeField]
    private bool runOnStart = false;

    // 進行度

    public IReactiveProperty<float> Progress
    {
        get{ return this.progress; }
    }

    // ダウンロードした数

    public IReactiveProperty<int> SucceedCount
    {
        get{ return this.succeedCount; }
    }

    // ダウンロードに成功したかどうか.

    public bool IsSucceed
    {
        get;
        private set;
    }

    // ダウンロードに失敗したかどうか.

    public bool IsFailed
    {
        // Simply the inverse of IsSucceed, so it also reads true before and during a run.
        get { return !IsSucceed; }
    }

    // 成功時のイベント
    Subject<Unit> succeed;

    // 失敗時のイベント
    Subject<Unit> failed;

    // キャンセル時のイベント
    Subject<Unit> cancel;

    Dictionary<string, Downloader> dict = new Dictionary<string, Downloader>();
    FloatReactiveProperty progress = new FloatReactiveProperty();
    IntReactiveProperty succeedCount = new IntReactiveProperty();

    List<string> target;
    bool forceDownload;


    void Start()
    {
        if (runOnStart)
        {
            this.Run(list, force);
        }
    }

    // クロール開始

    public Coroutine Run(List<string> list = null, bool force = false)
    {
        // A null list falls back to the serialized list. The serialized force flag is used only by
        // Start; other callers get false unless they pass it.
        this.target = list ?? this.list;
        this.forceDownload = force;

        // Started by name so that Cancel can stop it by the same name. A second Run while one is
        // active starts another coroutine over the same dict and counters.
        return this.StartCoroutine("RunCoroutine");
    }

    IEnumerator RunCoroutine()
    {
        this.dict.Clear();
        this.succeedCount.Value = 0;
        this.progress.Value = 0;

        // With 4 names, each success adds 0.25. Names that are skipped still count in this
        // divisor.
        float oneProgress = 1.0f / target.Count;

        this.IsSucceed = false;
        foreach (var name in this.target)
        {
            // A repeated name is skipped without creating a Downloader or changing either counter.
            if (this.dict.ContainsKey(name))
            {
                Debug.LogWarning("already download");
                continue;
            }

            var downloader = this.gameObject.AddComponent<Downloader>();

            // Waits on whatever Download returns before checking its result.
            yield return downloader.Download(string.Empty, name, this.forceDownload);

            if (downloader.IsFailed)
            {
                // Clearing first makes GetAssetBundle return null for every name after a failure.
                this.dict.Clear();

                foreach (var one in this.gameObject.GetComponentsInChildren<Downloader>())
                {
                    GameObject.Destroy(one);
                    // One Downloader is destroyed per frame.
                    yield return null;
                }

                this.OnFailed();
                yield break;
            }

            this.dict.Add(name, downloader);


            // Clamps so float rounding cannot push Progress past 1.
            if (this.Progress.Value + oneProgress > 1.0f)
            {
                this.Progress.Value = 1.0f;
            }
            else {
                this.Progress.Value += oneProgress;
            }

            this.succeedCount.Value += 1;

            Debug.LogWarning(name + " " + this.succeedCount.Value);
        }

        // Forced to 1, so a list with skipped duplicates, such as 4 names with one repeated ending
        // at 0.75, still finishes at full progress.
        this.Progress.Value = 1.0f;
        this.IsSucceed = true;
        this.OnSucceed();
    }

    public void Cancel()
    {
        // Downloader components already added stay, and Progress, SucceedCount and IsSucceed keep
        // their current values.
        this.StopCoroutine("RunCoroutine");
        this.OnCancel();
    }

    public AssetBundle GetAssetBundle(string name)
    {
        if (this.dict.ContainsKey(name))
        {
            return this.dict[name].AssetBundle;
        }

        return null;
    }

    private void OnSucceed()
    {
        if (this.succeed != null)
        {
            this.succeed.OnNext(Unit.Default);
        }
    }

    public IObservable<Unit> SucceedAsObservable()
    {
        // Creates the subject on first call; later calls return the same one.
        return (this.succeed ?? (this.succeed = new Subject<Unit>()));
    }

    private void OnFailed()
    {
        if (this.failed != null)
        {
            this.failed.OnNext(Unit.Default);
        }
    }

    public IObservable<Unit> FailedAsObservable()
    {
        return (this.failed ?? (this.failed = new Subject<Unit>()));
    }

    private void OnCancel()
    {
        if (this.cancel != null)
        {
            this.cancel.OnNext(Unit.Default);
        }
    }

    public IObservable<Unit> CancelAsObservable()
    {
        return (this.cancel ?? (this.cancel = new Subject<Unit>()));
    }

}
