// Stand-in for the iTween plug-in: ScaleTo, RotateTo, ValueTo (Vector3, Color) and ShakeRotation, run frame by
// frame on the engine's frame loop (Engine.FrameStreams) with "time", "delay" and "loopType", linear easing,
// sending "onupdate"/"oncomplete" by SendMessage to their targets (by default the tweened object).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	public enum LoopType { none, loop, pingPong }

	enum Kind { Scale, Rotate, Value, Shake }

	static readonly List<iTween> tweens = new List<iTween>();
	static readonly System.Random random = new System.Random();
	static bool hooked;

	readonly GameObject target;
	readonly Kind kind;
	readonly Hashtable args;
	readonly float time, delay;
	readonly LoopType loopType;
	float elapsed;
	bool started, reverse;
	object from, to;

	iTween(GameObject target, Kind kind, Hashtable args)
	{
		this.target = target;
		this.kind = kind;
		this.args = args;
		time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		loopType = args.Contains("loopType") ? (LoopType)args["loopType"] : LoopType.none;
		elapsed = -delay;
	}

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void ScaleTo(GameObject target, Hashtable args) { Add(target, Kind.Scale, args); }
	public static void RotateTo(GameObject target, Hashtable args) { Add(target, Kind.Rotate, args); }
	public static void ValueTo(GameObject target, Hashtable args) { Add(target, Kind.Value, args); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Add(target, Kind.Shake, args); }

	/// <summary>Stops every tween on the object where it stands.</summary>
	public static void Stop(GameObject target) { tweens.RemoveAll(t => t.target == target); }

	static void Add(GameObject target, Kind kind, Hashtable args)
	{
		if (!hooked) { hooked = true; Engine.FrameStreams += Tick; }
		tweens.Add(new iTween(target, kind, args));
	}

	static void Tick()
	{
		foreach (var t in tweens.ToArray())
		{
			if (!tweens.Contains(t)) continue;
			if (t.target == null) { tweens.Remove(t); continue; }
			try { t.Step(); }
			catch (Exception e) { tweens.Remove(t); Engine.Report(e); }
		}
	}

	void Step()
	{
		elapsed += Time.deltaTime;
		if (elapsed < 0) return;
		if (!started) { started = true; Begin(); }
		float p = time <= 0 ? 1f : Math.Min(elapsed / time, 1f);
		Apply(reverse ? 1f - p : p);
		if (p < 1f) return;
		if (loopType == LoopType.none) tweens.Remove(this);
		else { elapsed = 0; if (loopType == LoopType.pingPong) reverse = !reverse; }
		Send("oncomplete", null);
	}

	/// <summary>Takes the start values when the tween starts, after its delay.</summary>
	void Begin()
	{
		var tr = target.transform;
		switch (kind)
		{
			case Kind.Scale: from = tr.localScale; to = (Vector3)args["scale"]; break;
			case Kind.Rotate:
				var start = tr.eulerAngles;
				var end = (Vector3)args["rotation"];
				from = start;
				to = new Vector3(start.x + Turn(start.x, end.x), start.y + Turn(start.y, end.y), start.z + Turn(start.z, end.z));
				break;
			case Kind.Value: from = args["from"]; to = args["to"]; break;
			case Kind.Shake:
				from = tr.eulerAngles;
				to = args.Contains("amount") ? (Vector3)args["amount"] : new Vector3(Number("x"), Number("y"), Number("z"));
				break;
		}
	}

	void Apply(float p)
	{
		var tr = target.transform;
		switch (kind)
		{
			case Kind.Scale: tr.localScale = Lerp((Vector3)from, (Vector3)to, p); break;
			case Kind.Rotate: tr.eulerAngles = Lerp((Vector3)from, (Vector3)to, p); break;
			case Kind.Shake:
				// Shakes by up to the amount, shrinking to nothing at the end, where the rotation is back where it was.
				var amount = (Vector3)to * (1f - p);
				tr.eulerAngles = (Vector3)from + new Vector3(Shake(amount.x), Shake(amount.y), Shake(amount.z));
				break;
			case Kind.Value:
				object value;
				if (from is Color c1) { var c2 = (Color)to; value = new Color(c1.r + (c2.r - c1.r) * p, c1.g + (c2.g - c1.g) * p, c1.b + (c2.b - c1.b) * p, c1.a + (c2.a - c1.a) * p); }
				else value = Lerp((Vector3)from, (Vector3)to, p);
				Send("onupdate", value);
				break;
		}
	}

	void Send(string key, object value)
	{
		if (!(args[key] is string method)) return;
		var receiver = args[key + "target"] as GameObject ?? target;
		if (receiver != null) receiver.SendMessage(method, value);
	}

	float Number(string key) { return args.Contains(key) ? Convert.ToSingle(args[key]) : 0f; }
	static float Shake(float amount) { return (float)(random.NextDouble() * 2 - 1) * amount; }
	static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }

	/// <summary>The shortest turn from one angle to another, in degrees (-180..180).</summary>
	static float Turn(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}
}
