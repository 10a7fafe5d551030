/*
 * Keeps a static registry of MonoBehaviours, keyed by their exact runtime type, so objects in
 * other scenes can find each other. Each Linker adds its target in Awake and removes it in
 * OnDestroy. Get returns the first entry, Run invokes an action on it, Reads enumerates every
 * entry, and Print logs the registry. Because the key is the exact type, an instance of a subclass
 * is not found by asking for its base type.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

// シーン間のオブジェクト紐付け管理

public class Linker : MonoBehaviour
{
	public MonoBehaviour target;

	/// <summary>
	/// Static, so entries persist across scene loads until their Linker is destroyed. Lists emptied
	/// by Remove stay as keys.
	/// </summary>
	static Dictionary<Type, List<MonoBehaviour>> dictionary = new Dictionary<Type, List<MonoBehaviour>>();

	void Awake()
	{
		if (this.target == null)
		{
			return;
		}

		Linker.Add (this.target);
	}


	void OnDestroy()
	{
		if (this.target == null)
		{
			return;
		}

		Linker.Remove (this.target);
	}

	static void Add(MonoBehaviour mono)
	{
		
		var type = mono.GetType ();

		if (!Linker.dictionary.ContainsKey(type))
		{
			Linker.dictionary.Add(type, new List<MonoBehaviour>());
		}

		// Registering the same object twice adds it twice, and each Remove takes out only one
		// occurrence.
		Linker.dictionary [type].Add ( mono );
	}

	static void Remove(MonoBehaviour mono)
	{
		var type = mono.GetType ();

		if (!Linker.dictionary.ContainsKey(type))
		{
			return;
		}

		Linker.dictionary [type].Remove (mono);
	}

	// 取得

	public static T Get<T>() where T : MonoBehaviour
	{
		var type = typeof(T);

		if (!Linker.dictionary.ContainsKey(type))
		{
			return null;
		}

		if (Linker.dictionary [type].Count == 0) {
			return null;		
		}

		// The earliest registered entry still present wins. For example, after A and B register
		// and A is removed, Get returns B.
		return Linker.dictionary[type][0] as T;

	}

	// 登録されたものに対して実行

	public static void Run<T>( Action<T> action) where T : MonoBehaviour
	{
		var target = Get<T> ();

		if (target == null)
		{
			return;
		}

		action.Invoke (target);
	}

	public static IEnumerable<T> Reads<T>()  where T : MonoBehaviour
	{
		if (!Linker.dictionary.ContainsKey(typeof(T)))
		{
			yield break;
		}

		foreach (var m in Linker.dictionary[typeof(T)]) {
			yield return m as T;
		}
	}

	public static void Print()
	{
		var builder = new StringBuilder ();
		builder.Append ("Linked List\n");
		foreach (var type in Linker.dictionary.Keys) {
			builder.Append ("  -  ");
			builder.Append (type);
			builder.Append (": ");
			foreach (var m in Linker.dictionary[type]) {
				builder.Append (m.name);
				builder.Append(",");
			}
			builder.Append("\n");

		}

		Debug.Log (builder.ToString ());
	}
}
