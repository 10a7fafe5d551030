// The player's helpers for building scenes and prefabs in code: objects with a component (and a Linker),
// private [SerializeField]s set by name, and a filler that gives a component's unset scene-object fields children.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Build
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Assembly game = typeof(GameModel).Assembly;

	/// <summary>A new object under parent (a UI object with a RectTransform by default).</summary>
	public static GameObject Obj(string name, Transform parent = null, bool ui = true)
	{
		return Engine.Create(name, parent, ui);
	}

	/// <summary>Adds a component; with link, also a Linker whose target is that component (set before Awake).</summary>
	public static T Add<T>(GameObject go, bool link = false) where T : Component
	{
		var c = go.AddComponent<T>();
		if (link) go.AddComponent<Linker>().target = (MonoBehaviour)(Component)c;
		return c;
	}

	/// <summary>A new object named after the type (or name) with that component, and a Linker when link.</summary>
	public static T Make<T>(Transform parent, bool link, string name = null) where T : Component
	{
		return Add<T>(Obj(name ?? typeof(T).Name, parent, parent is RectTransform), link);
	}

	/// <summary>A prefab with a RectTransform at its root: objects made inside get no messages.</summary>
	public static GameObject Prefab(string name, Action<GameObject> build)
	{
		return Engine.Prefab(name, build, true);
	}

	static FieldInfo Field(Type type, string name)
	{
		for (var t = type; t != null; t = t.BaseType)
		{
			var f = t.GetField(name, Fields);
			if (f != null) return f;
		}
		throw new MissingFieldException(type.Name, name);
	}

	/// <summary>Sets a field (private too) by name; returns the target.</summary>
	public static T Set<T>(T target, string field, object value)
	{
		Field(target.GetType(), field).SetValue(target, value);
		return target;
	}

	public static V Get<V>(object target, string field) { return (V)Field(target.GetType(), field).GetValue(target); }

	/// <summary>Makes inactive the objects held by the named fields.</summary>
	public static void Off(object target, params string[] fields)
	{
		foreach (var f in fields)
		{
			var v = Get<object>(target, f);
			(v as GameObject ?? ((Component)v).gameObject).SetActive(false);
		}
	}

	/// <summary>
	/// Gives each unset public or [SerializeField] field of a game component that holds a scene object (GameObject,
	/// Transform, Text, Image, Button, a game component, ...) a child named after the field, with that component.
	/// Prefab fields (named "...prefab...") are left for the caller. Game components made so are filled in turn.
	/// </summary>
	public static T Fill<T>(T c) where T : Component
	{
		for (var t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
			foreach (var f in t.GetFields(Fields))
			{
				if (f.IsStatic || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector))) continue;
				if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || (f.GetValue(c) as Object) != null) continue;
				var ft = f.FieldType;
				if (ft != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)) continue;
				var go = Obj(f.Name, c.transform, c.transform is RectTransform);
				if (ft == typeof(GameObject)) { f.SetValue(c, go); continue; }
				var v = typeof(Transform).IsAssignableFrom(ft) ? go.transform : go.AddComponent(ft);
				if (ft.Assembly == game) Fill(v);
				f.SetValue(c, v);
			}
		return c;
	}

	/// <summary>A placeholder sprite of that name.</summary>
	public static Sprite Spr(string name) { return Resources.Load<Sprite>("Art/" + name); }

	/// <summary>A child with a Button (and an Image, as the engine's buttons have).</summary>
	public static GameObject Button(Transform parent, string name)
	{
		var go = Obj(name, parent);
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		return go;
	}

	public static Text Label(Transform parent, string name, string text = "")
	{
		var t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}
}
