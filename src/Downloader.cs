/*
 * Fetches one named resource, preferring a newer remote copy and falling back to the locally
 * stored one. Core waits for the remote and local version lists, then tries each remote version
 * that the local record does not already match. If no remote attempt succeeds, it loads the local
 * file. DownloadWWW performs each attempt: it stores the result in AssetBundle, Texture and Text
 * or sets Error, and it keeps the local version record in step with what was fetched or what
 * failed. Success and failure are signalled through subjects that exist only once someone has
 * asked for the observable.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ObdeNex.AttributeLoader;
using UniRx;

public class Downloader : AttributeLoaderBaseBehaviour
{
    [TagComponent("RemoteVersionJson")]
    RemoteVersionJson remoteJson;

    [TagComponent("LocalVersionJson")]
    LocalVersionJson localJson;

    Subject<Unit> succeeded;
    Subject<Unit> failed;

    int tick;

    #region interface

    public AssetBundle AssetBundle { get; private set; }
    public string Text { get; private set; }
    public Texture2D Texture { get; private set; }
    public string Error { get; private set; }

    public bool IsSucceeded
    {
        get { return string.IsNullOrEmpty(Error); }
    }

    public bool IsFailed
    {
        get { return !IsSucceeded; }
    }

    /// <summary>
    /// StopAllCoroutines cancels any attempt still running, so one component runs one download at a
    /// time; tick is reset for the timings in the logs.
    /// </summary>
    public Coroutine Download(string folder, string name, bool ignoreLocalLoad = false)
    {
        tick = Environment.TickCount;
        StopAllCoroutines();
        return StartCoroutine(Core(folder, name, ignoreLocalLoad));
    }

    #endregion

    int Time { get { return Environment.TickCount - tick; } }

    IEnumerator Core(string folder, string name, bool ignoreLocalLoad)
    {
        while (!remoteJson.IsInitialized || !localJson.IsInitialized)
        {
            yield return null;
        }

        // An empty remote list gets one retry. If it is still empty, the remote loop is skipped
        // and the local copy is used.
        if (remoteJson.versions.Count == 0)
        {
            Debug.Log("Downloader Retry download for RemoteJson");
            yield return remoteJson.Retry();
        }

        if (remoteJson.versions.Count > 0)
        {
            Debug.Log("Phase1 " + remoteJson.versions.Count);
            foreach(var version in remoteJson.versions)
            {
                Debug.Log("Phase2 " + version);
                // A version already recorded locally is skipped. With remote ["3"] and local "3",
                // no request is made and the local file is loaded below.
                if (!localJson.IsMatch(name, version))
                {
                    Debug.Log("Phase3");
                    yield return StartCoroutine(DownloadWWW(DownloadURL.CreateRemote(version, folder, name), name, version, ignoreLocalLoad));
                    if (IsSucceeded)
                    {
                        Debug.Log("Downloader Succeeded Remote " + name + " " + version + " " + Time);
                        OnSucceeded();
                        yield break;
                    }
                }
            }
        }
        
        Debug.Log("Phase4");
        // The local fallback passes the stored version, which is empty when the name was never
        // downloaded.
        yield return StartCoroutine(DownloadWWW(DownloadURL.CreateLocal(name), name, localJson.Get(name), ignoreLocalLoad));
        if (IsSucceeded)
        {
            Debug.Log("Downloader Succeeded Local " + name + " " + Time);
            OnSucceeded();
        }
        else
        {
            Debug.Log("Downloader Failed " + name + " " + Time);
            OnFailed();
        }
    }

    IEnumerator DownloadWWW(string url, string name, string version, bool ignoreLocalLoad)
    {
        Debug.Log("Try Download " + url + " [" + Path.GetExtension(name) + "] ");
        // Clear empties Error, so each attempt counts as a success until a request fails.
        Clear();

        // A URL is local exactly when it contains persistentDataPath, which is how CreateLocal
        // builds it.
        System.Func<bool> IsRemote = () => { return (url.IndexOf(Application.persistentDataPath) == -1); };

        System.Action RemoveVersionFromLocalIfLocalLoad = () => {
            if (!IsRemote())
            {
                localJson.Remove(name);
                localJson.Save();
            }
        };

        System.Action SaveVersionToLocalIfRemoteLoad = () => {
            if (IsRemote())
            {
                localJson.versions[name] = version;
                localJson.Save();
            }
        };

        // Names with an extension are fetched as plain files; names without one are treated as
        // asset bundles and go through the cache.
        if (Path.GetExtension(name).Length > 0)
        {
            if (!IsRemote())
            {
                if (ignoreLocalLoad)
                {
                    // This returns before any request. Error stays empty from Clear, so
                    // IsSucceeded reads true.
                    yield break;
                }
            }

            int start = Environment.TickCount;
            var www = new WWW(url);
            yield return www;
            Debug.Log("Download Time " + name + " " + (Environment.TickCount - start));

            if (string.IsNullOrEmpty(www.error))
            {
                if (IsRemote())
                {
                    // Remote files are written to the path CreateLocal later points at, so the
                    // local fallback can load them.
                    var path = Application.persistentDataPath + "/" + name;
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    File.WriteAllBytes(path, www.bytes);
                    SaveVersionToLocalIfRemoteLoad();
                }

                AssetBundle = www.assetBundle;
                Texture = www.texture;
                Text = www.text;
            }
            else
            {
                Error = www.error;
                // A failed local load drops the record for this name, so a later run no longer
                // treats it as matching and downloads it again.
                RemoveVersionFromLocalIfLocalLoad();
            }
            www.Dispose();
        }
        else
        {
            int ver = 0;
            // The cache needs a numeric version. "12" gives 12, while an empty or non-numeric
            // version fails here.
            if (!int.TryParse(version, out ver))
            {
                Error = "Downloader version number parse error";
                RemoveVersionFromLocalIfLocalLoad();
                yield break;
            }

            Debug.LogWarning("Downloader From Cache " + url + " " + ver);
            int start = Environment.TickCount;
            var www = WWW.LoadFromCacheOrDownload(url, ver);
            yield return www;
            Debug.Log("Download Time " + name + " " + (Environment.TickCount - start));

            if (string.IsNullOrEmpty(www.error))
            {
                AssetBundle = www.assetBundle;
                SaveVersionToLocalIfRemoteLoad();
            }
            else
            {
                Error = www.error;
                RemoveVersionFromLocalIfLocalLoad();
            }
            www.Dispose();
        }
    }

    void Clear()
    {
        if (AssetBundle != null)
        {
            // Unload(true) also unloads the objects already loaded from the previous bundle.
            AssetBundle.Unload(true);
        }
        AssetBundle = null;
        Text = string.Empty;
        Texture = null;
        Error = string.Empty;
    }

    void OnDestroy()
    {
        Clear();
    }

    void OnSucceeded()
    {
        if (succeeded != null)
        {
            succeeded.OnNext(Unit.Default);
        }
    }
    
    void OnFailed()
    {
        if (failed != null)
        {
            failed.OnNext(Unit.Default);
        }
    }

    public IObservable<Unit> SucceededAsObservable()
    {
        return succeeded ?? (succeeded = new Subject<Unit>());
    }

    public IObservable<Unit> FailedAsObservable()
    {
        return failed ?? (failed = new Subject<Unit>());
    }
}
