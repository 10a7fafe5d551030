// The player: starts the game (scenes from Scenes), runs the frame loop paced to real time, and carries out the
// user's commands, one a line: tap, flick DX, click Type[#N].Method [arg], wait S, show, pause, resume,
// answer rateus RATED|REMIND|DECLINED, answer fblogin true|false, quit. End of input quits.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
	public const float FrameTime = 1f / 30;
	public static TextWriter Out = Console.Out;
	/// <summary>Frames wait for the clock (the work timer reads it); off, frames run at once, 1/30 s each.</summary>
	public static bool RealTime;
	/// <summary>True between pause and resume: the application gets no frames, as in the background.</summary>
	public static bool Paused { get; private set; }
	public static readonly Vector2 ScreenCenter = new Vector2(Screen.width / 2, Screen.height / 2);

	static readonly Stopwatch clock = new Stopwatch();
	static double lastFrame;
	static int reported;
	static System.Collections.Generic.Dictionary<FieldInfo, object> firstValues;

	/// <summary>Starts afresh: registers the scenes and loads "Boot".</summary>
	public static void Start(TextWriter output = null, bool realTime = false)
	{
		Out = output ?? Console.Out;
		RealTime = realTime;
		Paused = false;
		Engine.Reset();
		// A new start is a new process for the game and the SDKs: their static fields get their first values again
		// (an object made afresh of the same type, as each of their initializers makes one).
		var statics = typeof(GameModel).Assembly.GetTypes()
			.Concat(typeof(SdkCalls).Assembly.GetTypes().Where(t => !(t.Namespace ?? "").StartsWith("Uni") && t != typeof(iTween)))
			.Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (firstValues == null) firstValues = statics.ToDictionary(f => f, f => f.GetValue(null));
		else foreach (var p in firstValues)
			p.Key.SetValue(null, p.Value == null || p.Value is string || p.Value.GetType().IsValueType ? p.Value
				: p.Value is Delegate ? null : Activator.CreateInstance(p.Value.GetType()));
		reported = 0;
		Input.touches = new Touch[0];
		Scenes.Register();
		SceneManager.LoadNow("Boot");
		clock.Restart();
		lastFrame = 0;
		Report();
	}

	/// <summary>Runs the commands of input until its end or quit; returns the number of exceptions raised.</summary>
	public static int Run(TextReader input, TextWriter output, bool realTime = false)
	{
		Start(output, realTime);
		if (!realTime)
		{
			string line;
			while ((line = input.ReadLine()) != null && Execute(line)) { }
		}
		else
		{
			// Lines are read on their own thread so that frames go on while the user types.
			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string l;
				while ((l = input.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
			while (true)
			{
				if (lines.TryTake(out var line)) { if (!Execute(line)) break; }
				else if (lines.IsCompleted) break;
				else Step();
			}
		}
		Stop();
		return Engine.Exceptions.Count;
	}

	/// <summary>Quits the application: OnApplicationQuit to every behaviour.</summary>
	public static void Stop()
	{
		Engine.Quit();
		Report();
	}

	/// <summary>One frame (paced to the clock when RealTime); none while paused.</summary>
	public static void Step()
	{
		float dt = FrameTime;
		if (RealTime)
		{
			var wait = lastFrame + FrameTime - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			var now = clock.Elapsed.TotalSeconds;
			dt = (float)Math.Min(now - lastFrame, 0.25);
			lastFrame = now;
		}
		if (Paused) return;
		Engine.Frame(dt);
		Report();
	}

	/// <summary>Runs frames for that many seconds.</summary>
	public static void Frames(float seconds)
	{
		if (Paused || !RealTime)
		{
			for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3); n > 0; n--) Step();
			return;
		}
		var end = clock.Elapsed.TotalSeconds + seconds;
		while (clock.Elapsed.TotalSeconds < end) Step();
	}

	/// <summary>Carries out one command; false for quit.</summary>
	public static bool Execute(string line)
	{
		var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
		var rest = parts.Length > 1 ? parts[1].Trim() : null;
		Out.WriteLine("> " + line.Trim());
		try
		{
			switch (parts[0])
			{
				case "tap":
					Touches(new Touch { position = ScreenCenter, phase = TouchPhase.Began });
					break;
				case "flick":
					var dx = float.Parse(rest, CultureInfo.InvariantCulture);
					Touches(new Touch { position = ScreenCenter, phase = TouchPhase.Began });
					Touches(new Touch { position = ScreenCenter + new Vector2(dx, 0), phase = TouchPhase.Moved });
					break;
				// The click runs inside the next frame, as the engine's event system does; one more frame starts what it made.
				case "click": Click(rest); Step(); Step(); break;
				case "wait": Frames(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "show": Show(); break;
				case "pause": Engine.Pause(true); Report(); Paused = true; break;
				case "resume": Paused = false; Engine.Pause(false); Step(); break;
				case "answer": Answer(rest); Step(); break;
				case "quit": return false;
				default: Out.WriteLine("? unknown command " + parts[0]); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
		{
			Out.WriteLine("? bad command: " + line.Trim() + " (" + e.Message + ")");
		}
		return true;
	}

	/// <summary>Holds the touches for one frame, then lifts them.</summary>
	static void Touches(params Touch[] touches)
	{
		Input.touches = touches;
		try { Step(); }
		finally { Input.touches = new Touch[0]; }
	}

	/// <summary>The user's answer to a native dialog that waits (the rate-us popup, the Facebook login).</summary>
	static void Answer(string rest)
	{
		var p = (rest ?? "").Split(' ');
		if (p[0] == "rateus" && p.Length > 1)
		{
			if (AndroidRateUsPopUp.Pending == null) Out.WriteLine("! no rate-us popup is open");
			else AndroidRateUsPopUp.Pending.Answer((AndroidDialogResult)Enum.Parse(typeof(AndroidDialogResult), p[1], true));
		}
		else if (p[0] == "fblogin" && p.Length > 1)
		{
			if (!SPFacebook.LoginPending) Out.WriteLine("! no Facebook login is open");
			else SPFacebook.AnswerLogin(bool.Parse(p[1]));
		}
		else Out.WriteLine("? answer rateus RATED|REMIND|DECLINED, or answer fblogin true|false");
	}

	// ---------------- click ----------------

	/// <summary>click Type[#N].Method [arg]: calls a public method of the N-th (from 1) active component of that type.</summary>
	static void Click(string rest)
	{
		var p = (rest ?? "").Split(new[] { ' ' }, 2);
		var target = p[0];
		if (target.LastIndexOf('.') < 1) throw new FormatException("click Type[#N].Method [arg]");
		var arg = p.Length > 1 ? p[1].Trim() : null;
		int dot = target.LastIndexOf('.');
		var typeName = target.Substring(0, dot);
		var methodName = target.Substring(dot + 1);
		int n = 1;
		int hash = typeName.IndexOf('#');
		if (hash >= 0) { n = int.Parse(typeName.Substring(hash + 1)); typeName = typeName.Substring(0, hash); }

		var type = FindType(typeName);
		if (type == null) { Out.WriteLine("! no component type " + typeName); return; }
		var found = Object.FindObjectsOfType(type);
		if (found.Length < n) { Out.WriteLine("! " + found.Length + " active " + typeName + ", no #" + n); return; }
		var c = (Component)found[n - 1];

		var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName)
			.OrderBy(m => m.GetParameters().Length)
			.FirstOrDefault(m => arg == null ? m.GetParameters().All(x => x.HasDefaultValue)
				: m.GetParameters().Length >= 1 && m.GetParameters().Skip(1).All(x => x.HasDefaultValue));
		if (method == null) { Out.WriteLine("! no public method " + typeName + "." + methodName + (arg == null ? "()" : "(arg)")); return; }
		var ps = method.GetParameters();
		var args = ps.Select((x, i) => i == 0 && arg != null ? Parse(arg, x.ParameterType, c) : x.DefaultValue).ToArray();
		Engine.Later(() =>
		{
			try
			{
				var result = method.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
				else if (method.ReturnType != typeof(void) && result != null) Out.WriteLine("= " + result);
			}
			catch (TargetInvocationException e) { Engine.Exceptions.Add(e.InnerException); }
		});
	}

	static Type FindType(string name)
	{
		return new[] { typeof(GameModel).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
			.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
	}

	/// <summary>The argument as the parameter's type: a bool, number, enum, string, or a GameObject (or its
	/// component) of that name under the clicked component (else anywhere in the scene).</summary>
	static object Parse(string s, Type t, Component c)
	{
		if (t == typeof(string) || t == typeof(object)) return s;
		if (t == typeof(bool)) return bool.Parse(s);
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t.IsPrimitive) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		var tr = c.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == s) ?? GameObject.Find(s)?.transform;
		if (tr == null) throw new FormatException("no object " + s);
		if (t == typeof(GameObject)) return tr.gameObject;
		return tr.GetComponent(t) ?? throw new FormatException(s + " has no " + t.Name);
	}

	// ---------------- show ----------------

	/// <summary>Prints the active objects as a tree, with their components, texts and sprite names.</summary>
	public static void Show()
	{
		Out.WriteLine("== scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture)
			+ " s, frame " + Time.frameCount + (Paused ? ", paused" : ""));
		foreach (var root in Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
			Print(root.transform, 0);
		if (AndroidRateUsPopUp.Pending != null)
			Out.WriteLine("[rate-us popup open] " + AndroidRateUsPopUp.Pending.Title + " | " + AndroidRateUsPopUp.Pending.Message.Replace("\n", " "));
		if (SPFacebook.LoginPending) Out.WriteLine("[Facebook login open]");
		if (Object.FindObjectsOfType<NendAdInterstitialControl>().Any(x => x.IsShowing)) Out.WriteLine("[nend interstitial shown]");
	}

	static void Print(Transform t, int depth)
	{
		var go = t.gameObject;
		var indent = new string(' ', depth * 2);
		var parts = go.GetComponents<Component>().Where(x => !(x is Transform) && !(x is Linker)).Select(Describe);
		Out.WriteLine(indent + go.name + " [" + string.Join(", ", parts) + "]");
		var children = t.Cast<Transform>().Where(x => x.gameObject.activeSelf).ToList();
		// Columns of one-letter text boxes (the vertical speech bubble) print as one line.
		if (children.Count > 2 && children.All(x => x.childCount == 0 && x.GetComponents<Component>().Length == 2 && x.GetComponent<Text>()?.text.Length <= 1))
		{
			Out.WriteLine(indent + "  (" + children.Count + " text boxes) \"" + string.Concat(children.Select(x => x.GetComponent<Text>().text)) + "\"");
			return;
		}
		foreach (var child in children) Print(child, depth + 1);
	}

	static string Describe(Component c)
	{
		var name = c.GetType().Name;
		if (c is Behaviour b && !b.enabled) name += "(disabled)";
		if (c is Text text) return name + " \"" + text.text.Replace("\n", "\\n") + "\"";
		if (c is Image image) return name + " " + (image.sprite == null ? "-" : image.sprite.name);
		if (c is AudioSource audio) return name + " " + (audio.clip == null ? "-" : audio.clip.name) + (audio.isPlaying ? " playing" : "");
		return name;
	}

	/// <summary>Prints the exceptions raised since the last report.</summary>
	static void Report()
	{
		if (Engine.Exceptions.Count < reported) reported = 0;
		for (; reported < Engine.Exceptions.Count; reported++)
		{
			var e = Engine.Exceptions[reported];
			Out.WriteLine("! exception " + e.GetType().Name + ": " + e.Message);
			foreach (var at in (e.StackTrace ?? "").Split('\n').Take(3)) Out.WriteLine("!  " + at.Trim());
		}
	}
}
