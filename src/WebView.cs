/*
 * Shows a web page in a native web view on this object, reusing or adding the WebViewObject
 * component, then setting margins and visibility. Show is an iterator, so nothing runs until it is
 * stepped, for example by StartCoroutine. It loads the URL only on macOS, iOS and Android, and
 * ends after one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WebView : MonoBehaviour
{
		private WebViewObject webViewObject;

    public string Url;
    public string SameDomainUrl;

		public IEnumerator Show(string url)
		{
			// Default margins are 15 on the left and right and 5 on the top and bottom.
			return Show(url, 15, 5, 15, 5);
		}

		public IEnumerator Show(string url, int marginLeft, int marginTop, int marginRight, int marginBottom)
    {
    if (webViewObject == null) {
        webViewObject = gameObject.GetComponent<WebViewObject>();
        if(webViewObject == null) {
            webViewObject = gameObject.AddComponent<WebViewObject>();
        }
    }

    // Init runs on every Show, and the callback ignores messages from the page.
    webViewObject.Init(
        (msg) =>
        {
            return;
        },
        true);

 		webViewObject.SetMargins(marginLeft, marginTop, marginRight, marginBottom);
    webViewObject.SetVisibility(true);
        // On other platforms, such as the Windows editor, the view is shown but no URL is loaded.
        switch (Application.platform) {
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXPlayer:
        case RuntimePlatform.IPhonePlayer:
        case RuntimePlatform.Android:
            webViewObject.LoadURL(url);
            break;
        }

        yield return null;
	}
}
