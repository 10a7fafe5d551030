/*
 * Fetches versions.json from the address built by DownloadURL.CreateRemote and appends each
 * entry's version string to versions. Start runs one fetch and then sets IsInitialized, whether or
 * not the request succeeded. Retry appends without clearing, so each further successful call adds
 * the versions again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RemoteVersionJson : MonoBehaviour {

	public bool IsInitialized
	{
		get;
		private set;
	}

	/*
		{
			"versions": [
				{
					"name": "image_000",
						"version": "3501975272"
				},
				{
					"name": "image_001",
						"version": "1715141013"
				},
				{
					"name": "image_003",
						"version": "3252549212"
				}
			],

			"platform": "android"
		}
	 */

	[HideInInspector]
	public List<string> versions;

	IEnumerator Start()
	{
		yield return this.Retry ();

		this.IsInitialized = true;
	}


	public Coroutine Retry()
	{
		return this.StartCoroutine(this.RetryCoroutine());
	}

	public IEnumerator RetryCoroutine()
	{
		var url = DownloadURL.CreateRemote (string.Empty, string.Empty, "versions.json");

		var www = new WWW(url);

		yield return www;

		if ( string.IsNullOrEmpty(www.error)) {

			Debug.Log("RemoteVersionJson succeeded " + www.text);
			var json = (Dictionary<string, object>)MiniJSON.Json.Deserialize ( www.text );

			// Each entry must be an object whose "version" is a JSON string; otherwise a cast here
			// or below throws and ends the coroutine.
			var list = (List<object>)json["versions"];

			foreach (var one in list)
			{
				var dict = (Dictionary<string, object>)one;

				versions.Add((string)dict["version"]);

				Debug.Log(dict["version"]);
			}
		}
		else
		{
			Debug.Log("RemoteVersionJson failed " + www.error);
		}

	}


}
