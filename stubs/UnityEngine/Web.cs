// Stand-in for the Unity engine's WWW and AssetBundle. file:// reads the file; http(s) goes through HttpClient,
// unless the environment variable GAME_SERVERS_DIR names a folder of hosts: then http(s)://host/path?query reads
// GAME_SERVERS_DIR/host/path. Loads finish on a later frame. A bundle file lists its asset names, one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient();

		readonly string bundleName;
		readonly Action<byte[]> onLoaded;
		Task<byte[]> request;
		byte[] data;
		string err;
		bool done;
		AssetBundle bundle;
		Texture2D tex;

		public WWW(string url) : this(url, FileName(url), null) { }

		WWW(string url, string bundleName, Action<byte[]> onLoaded)
		{
			this.url = url;
			this.bundleName = bundleName;
			this.onLoaded = onLoaded;
			string path = null, missing = "Unsupported URL";
			if (url.StartsWith("file://"))
			{
				path = Uri.UnescapeDataString(url.Substring("file://".Length));
				missing = "Couldn't open file " + path;
			}
			else if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				var servers = Environment.GetEnvironmentVariable("GAME_SERVERS_DIR");
				if (string.IsNullOrEmpty(servers)) { request = http.GetByteArrayAsync(url); return; }
				var uri = new Uri(url);
				path = Path.Combine(servers, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
				missing = "404 Not Found";
			}
			if (path != null && File.Exists(path))
			{
				var bytes = File.ReadAllBytes(path);
				Engine.Later(() => Complete(bytes, null));
			}
			else Engine.Later(() => Complete(null, missing));
		}

		// Keeps what it loads under the file name and version; a later load of both comes from there, whatever the URL.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			var name = FileName(url);
			var cached = Path.Combine(Application.persistentDataPath, "BundleCache", name + "@" + version);
			if (File.Exists(cached)) return new WWW("file://" + cached, name, null);
			return new WWW(url, name, bytes => {
				Directory.CreateDirectory(Path.GetDirectoryName(cached));
				File.WriteAllBytes(cached, bytes);
			});
		}

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return HttpUtility.UrlEncode(s, e); }

		static string FileName(string url)
		{
			var path = url.Split('?')[0];
			return Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
		}

		void Complete(byte[] bytes, string error)
		{
			data = bytes;
			err = error;
			done = true;
			if (error == null && onLoaded != null) onLoaded(bytes);
		}

		public string url { get; private set; }
		public override bool keepWaiting { get { return !isDone; } }
		public bool isDone
		{
			get
			{
				if (!done && request != null && request.IsCompleted)
				{
					if (request.IsCompletedSuccessfully) Complete(request.Result, null);
					else Complete(null, request.Exception != null ? request.Exception.GetBaseException().Message : "Request aborted");
				}
				return done;
			}
		}
		public float progress { get { return isDone ? 1f : 0f; } }
		// Null until done, and on success.
		public string error { get { return isDone ? err : null; } }
		public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		// A blank texture of the image's size (read from a PNG header), else 8x8.
		public Texture2D texture
		{
			get
			{
				if (!isDone || data == null) return null;
				bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
				return tex ?? (tex = png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8));
			}
		}

		int BigEndian(int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

		public AssetBundle assetBundle
		{
			get { return !isDone || data == null ? null : bundle ?? (bundle = new AssetBundle(bundleName, text)); }
		}

		public void Dispose() { }
	}

	public class AssetBundle : Object
	{
		readonly HashSet<string> assets;
		readonly List<Object> loaded = new List<Object>();

		internal AssetBundle(string name, string listing)
		{
			this.name = name;
			assets = new HashSet<string>(listing.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
		}

		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

		// A blank asset of that name, or null when the bundle does not list it.
		public Object LoadAsset(string name, Type type)
		{
			if (destroyed || !assets.Contains(name)) return null;
			var asset = Resources.Placeholder(name, type);
			if (asset != null) loaded.Add(asset);
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var a in loaded) DestroyImmediate(a);
			DestroyImmediate(this);
		}
	}
}
