// Stand-in for the Unity engine's assets and their loading: Resources (prefabs the player registers, blank
// placeholder art), Sprite, Texture/Texture2D/RenderTexture, TextAsset, Font, AudioClip, AudioSource (records
// what plays) and Camera (renders nothing: captures are blank).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		// The player registers what the game loads by path (the audio prefabs "AudioSources/<name>").
		public static void Register(string path, Object asset) { registered[path] = asset; }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object found;
			if (registered.TryGetValue(path, out found) && type.IsInstanceOfType(found)) return found;
			var key = type.Name + ":" + path;
			if (!placeholders.TryGetValue(key, out found))
			{
				found = Placeholder(path.Substring(path.LastIndexOf('/') + 1), type);
				if (found != null) placeholders[key] = found;
			}
			return found;
		}

		public static Object[] LoadAll(string path, Type type)
		{
			return registered.Where(p => (p.Key == path || p.Key.StartsWith(path.TrimEnd('/') + "/")) && type.IsInstanceOfType(p.Value))
				.Select(p => p.Value).ToArray();
		}

		// A blank piece of art of that name (sprite, texture or font), or null for other types.
		internal static Object Placeholder(string name, Type type)
		{
			Object art = null;
			if (type == typeof(Sprite)) art = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture2D) || type == typeof(Texture)) art = new Texture2D(64, 64);
			else if (type == typeof(Font)) art = new Font();
			if (art != null) art.name = name;
			return art;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	// A blank texture: all its pixels are black.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		// Reads from the active RenderTexture, which holds nothing.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		// For the player, which hands the game its data files.
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Font : Object { }

	public class AudioClip : Object
	{
		// Seconds; set by the player.
		public float length { get; set; }
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		// Draws nothing: there is no renderer.
		public void Render() { }
	}

	// A MonoBehaviour here, so that playOnAwake is heard when the object wakes.
	public class AudioSource : MonoBehaviour
	{
		// What played, in order: the clip names.
		public static readonly List<string> Played = new List<string>();

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt;

		public bool isPlaying { get { return playing && (loop || clip == null || Time.time - startedAt < clip.length); } }

		public void Play()
		{
			playing = true;
			startedAt = Time.time;
			Played.Add(clip != null ? clip.name : "");
		}
		public void Stop() { playing = false; }

		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Stop(); }
	}
}
