/*
 * Builds download URLs. Remote ones sit under an Android path with optional version and folder
 * segments, and local ones point into persistentDataPath.
 */
using System.Text;
using UnityEngine;

public static class DownloadURL
{
    /// <summary>
    /// This value is decremented on each remote URL, starting from int.MaxValue, so every call
    /// within a run gets a distinct query value.
    /// </summary>
    static int query = int.MaxValue;

    public static string CreateRemote(string version, string folder, string name)
    {
        var builder = new StringBuilder();

        builder.Append("https://resources.example");
        builder.Append("/Android/");

        if (!string.IsNullOrEmpty(version))
        {
            builder.Append(version + "/");
        }
        if (!string.IsNullOrEmpty(folder))
        {
            builder.Append(folder + "/");
        }
        builder.Append(name);
        // For version "3", folder "ui" and name "a.png", the first call ends in
        // /Android/3/ui/a.png?query=2147483647.
        builder.Append(string.Format("?query={0}", query--));

        return builder.ToString();
    }

    public static string CreateLocal(string name)
    {
        var builder = new StringBuilder();

        builder.Append("file://" + Application.persistentDataPath + "/" + name);

        return builder.ToString();
    }
}
