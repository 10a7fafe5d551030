/*
 * Static helpers: a type's short name, the scene's root objects with a debug log of their names,
 * and URL launchers. The launchers open a mail draft, a tweet composer or a LINE text message in
 * the platform's handler.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using GameObject = UnityEngine.GameObject;
using Debug = UnityEngine.Debug;
using Resources = UnityEngine.Resources;
using System.Linq;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Uri = System.Uri;
using System.Security;
using Encoding = System.Text.Encoding;
using IEnumerator = System.Collections.IEnumerator;
using Boolean = System.Boolean;
using System.Security.Cryptography;


public static class Util
{
	public static string GetTypeName<T>()
	{
		// Name has no namespace; a generic type keeps its arity suffix, for example List`1.
		return (typeof(T)).Name;
	}

	public static GameObject[] FindRootGameObjects()
	{
		// FindObjectsOfType returns only active objects, so inactive roots are left out.
		var rootObjects = from p in Object.FindObjectsOfType<GameObject>() where p.transform.parent == null select p;
		var objects = rootObjects.ToArray();
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("FindRootGameObjects");
		foreach (var obj in objects)
		{
			sb.AppendLine(" " + obj.name);
		}
		Debug.Log(sb.ToString());
		return objects;
	}

	/// <summary>
	/// URLを開く
	/// </summary>
	/// <param name="url"></param>
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void OpenMailer(string subject = "", string body = "", string address = "")
	{
		var url = "mailto:" + address + "?subject=" + subject + "&body=" + WWW.EscapeURL(body, Encoding.UTF8);
		OpenURL(url);
	}

	/// <summary>
	/// Opens the tweet.
	/// </summary>
	/// <param name="tweet">Tweet.</param>
	public static void Tweet(string tweet)
	{
		var encodedTweet = WWW.EscapeURL(tweet, Encoding.UTF8);
		var url = "https://twitter.com/intent/tweet?text=" + encodedTweet;
		OpenURL(url);
	}

	public static void SendLineMessage(string message)
	{
		var encodedMessage = WWW.EscapeURL(message, Encoding.UTF8);
		// The encoded message follows the question mark directly, with no parameter name.
		var url = "http://line.me/R/msg/text/?" + encodedMessage;
		OpenURL(url);
	}

}
