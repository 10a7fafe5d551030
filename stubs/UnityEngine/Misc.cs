// Stand-in for the Unity engine's platform services: Debug, Application, Screen, SystemInfo, Input
// (touches set by the player), Random and the Android bridge (AndroidJavaClass/AndroidJavaObject).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		static void Write(string level, object message, Object context)
		{
			var from = context != null ? " (" + context.name + ")" : "";
			Console.Error.WriteLine("[" + level + "] " + message + from);
		}

		public static void Log(object message, Object context = null) { Write("Log", message, context); }
		public static void LogWarning(object message, Object context = null) { Write("Warning", message, context); }
		public static void LogError(object message, Object context = null) { Write("Error", message, context); }
		public static void LogException(Exception exception, Object context = null) { Write("Exception", exception, context); }
	}

	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		// The URLs the game asked to open, in order.
		public static readonly List<string> OpenedURLs = new List<string>();

		// An editor host, so the scripts take their editor paths (the web view loads its page on this one).
		public static bool isEditor { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.OSXEditor; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// The package name the Android bridge answers.
		public static string identifier = "com.dalrenix.pinesprt";

		// From the environment variable GAME_SAVE_DIR, else a folder under the temp dir.
		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game_save");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
			OpenedURLs.Add(url);
		}
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// Set by the player before a frame.
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
		// The maximum is excluded.
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}

	// The Android bridge: the activity answers the package name.
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public T Call<T>(string method, params object[] args)
		{
			if (method == "getPackageName") return (T)(object)Application.identifier;
			return default(T);
		}

		public T GetStatic<T>(string field)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(field);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
