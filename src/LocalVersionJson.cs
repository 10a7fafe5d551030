/*
 * Keeps the downloaded version of each resource name in memory and in a JSON file under
 * persistentDataPath. The file is loaded once and rewritten in full on every Save.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class LocalVersionJson : MonoBehaviour
{
    /// <summary>
    /// When set, IsMatch always fails, so Downloader re-downloads every remote version it sees.
    /// </summary>
    [SerializeField] private bool forceNotMatch;
    [HideInInspector] public Dictionary<string, string> versions;
    string JsonPath
    {
        get { return Application.persistentDataPath + "/" + "downloadedVersions.json"; }
    }

    public bool IsInitialized
    {
        get;
        private set;
    }

    void Start()
    {
        Debug.LogWarning("LocalVersionJson: dontLoad flag is true!");
        Load();
     }

    public void Load()
    {
        // Load runs once; later calls keep the in-memory dictionary instead of reading the file
        // again.
        if (IsInitialized) { return; }
        versions = new Dictionary<string, string>();
        if (File.Exists(JsonPath))
        {
            var text = File.ReadAllText(JsonPath);
            var dic = (Dictionary<string, object>)Json.Deserialize(text);
            foreach(var item in dic)
            {
                // Each value in the file must be a string, or this cast throws.
                versions.Add(item.Key, (string)item.Value);
            }
        }

        IsInitialized = true;
    }

    public void Save()
    {
        if(versions != null)
        File.WriteAllText(JsonPath, Json.Serialize(versions));
    }

    public bool IsMatch(string name, string version)
    {
        if (forceNotMatch)
        {
            return false;
        }
        return versions.ContainsKey(name) && versions[name] == version;
    }

    public bool IsAnyDownloaded(string name)
    {
        return versions.ContainsKey(name);
    }

    public string Get(string name)
    {
        if (IsAnyDownloaded(name))
        {
            return versions[name];
        }
        // For an unknown name this returns an empty string, which makes Downloader's version parse
        // fail for asset bundles.
        return string.Empty;
    }

    public void Remove(string name)
    {
        versions.Remove(name);
    }
}
