/*
 * Fetches a banner description as JSON and builds a small HTML page linking its image and text.
 * The page is written to persistent storage and shown in a WebView sized from an anchor helper's
 * rectangles. Show starts the GetJSON coroutine, which stops, quietly or with an error log, at any
 * missing part of the response.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class LanteVanAD : MonoBehaviour
{
	public void Show ()
	{
		this.StartCoroutine ("GetJSON");
	}

	private IEnumerator GetJSON ()
	{
		WWW www = new WWW ("http://ad.example/getad.php?p=29");
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.LogError (string.Format ("Fail Whale!\n{0}", www.error));
			yield break;
		}

		string jsonText = www.text;
		var dic = Json.Deserialize (jsonText) as IDictionary;
		if (dic == null) {
			Debug.LogError (" dic is null.");
			yield break;
		}
		var popup = dic ["banner"] as IDictionary;
		if (popup == null) {
			Debug.LogError (" popup is null.");
			yield break;
		}

		// Only entry "1" under banner is used, and its img, url and text values must all be
		// non-empty.
		var one = popup ["1"] as IDictionary;
		if (one == null) {
			yield break;
		}
		string imgVal = one ["img"].ToString ();
		string urlVal = one ["url"].ToString ();
		string textVal = one ["text"].ToString ();
		if (string.IsNullOrEmpty (imgVal) || string.IsNullOrEmpty (urlVal) || string.IsNullOrEmpty (textVal)) {
			yield break;
		}
		// Each value is escaped before it is spliced into the HTML string below.
		imgVal = EscapeHtml (imgVal);
		urlVal = EscapeHtml (urlVal);
		textVal = EscapeHtml (textVal);

		var newsDialogRect = Linker.Get<GetAnchorsHelper> ().TargetRect ();
		var CanvasRect = Linker.Get<GetAnchorsHelper> ().CanvasRect ();
		var x = CanvasRect.x - newsDialogRect.x;
		var y = CanvasRect.y - newsDialogRect.y;

		int textHeight = 50;
		
		string htmlText = "<!DOCTYPE html>"
			+ "<html lang=\"ja\">"
				+ "<head>"
				+ "<meta charset=\"utf-8\" />"
				+ "<style type=\"text/css\">"
				+ "body{margin:0;padding:0;}"   
				+ "a{text-decoration:none;}"
				+ "#t{height:" + textHeight + "px;padding:5px 5px 5px 10px;}"
				+ "#i{align:center;}"
				+ "</style>"
				+ "</head>"
				+ "<body>"
					+ "<a href=\"" + urlVal + "\">"
					+ "<div id=\"t\">"
					+ "<font color = \"white\">" + textVal + "</font>"
					+ "</div>"
					+ "<div id=\"i\" align=\"center\"><img src=\"" + imgVal + "\" width=100%></div>"
					+ "</a>"
				+ "</body>"
				+ "</html>";

		string path = Application.persistentDataPath;

		string dst = Path.Combine (path, "tmp.html");

		//書き込み
		File.WriteAllText (dst, htmlText);

		// Spaces are encoded as %20 so the file URL stays valid when the data path contains them.
		string url = "file://" + dst.Replace (" ", "%20");

		WebView webView = null;
		//シーン上のGameObjectから取得
		if (webView == null) {
			webView = gameObject.GetComponent<WebView> ();

			if (webView == null) {
				//game objectにコンポーネントを付加
				webView = gameObject.AddComponent<WebView> ();
			}
		}
		// The casts happen before halving, so integer division applies. For example, x = 200 and
		// Screen.width = 1080 give 100 + 108 = 208.
		this.StartCoroutine (webView.Show (url, (int)x / 2 + Screen.width / 10, (int)y / 2 + Screen.height / 4, (int)x / 2 + Screen.width / 10, (int)y / 2 + 150));
	}

	private static string EscapeHtml (string value)
	{
		// Ampersands are replaced first. Doing it later would turn the & of the new entities into
		// &amp;, so < would end up as &amp;lt;.
		return value.Replace ("&", "&amp;").Replace ("<", "&lt;").Replace (">", "&gt;").Replace ("\"", "&quot;").Replace ("'", "&#39;");
	}
}
