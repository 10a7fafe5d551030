// Stand-in for the unity-webview plug-in's WebViewObject: a component that records the page, margins and visibility
// the game sets (no page is rendered).
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string Url { get; private set; }
	public bool Visible { get; private set; }

	public void Init(Action<string> cb = null, bool transparent = false)
	{
		SdkCalls.Record("WebViewObject.Init transparent=" + transparent);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		SdkCalls.Record("WebViewObject.SetMargins " + left + "," + top + "," + right + "," + bottom);
	}

	public void SetVisibility(bool visible)
	{
		SdkCalls.Record("WebViewObject.SetVisibility " + visible);
		Visible = visible;
	}

	public void LoadURL(string url)
	{
		SdkCalls.Record("WebViewObject.LoadURL " + url);
		Url = url;
	}
}
