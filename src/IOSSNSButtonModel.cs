/*
 * Posts to one destination chosen at construction: FaceBook and Twitter go through
 * IOSSocialManager, and any other type sends a Line message. The posting flag lets one post run at
 * a time; the matching result handler clears it, or the Line branch clears it right away. Results
 * arrive through static events subscribed in the constructor, with Instagram subscribed for every
 * type, and are pushed to OnPosted as true or false.
 */
using UnityEngine;
using UniRx;
using System;

public class IOSSNSButtonModel : IDisposable
{
	string type = string.Empty;
	Subject<bool> onPosted;
	bool posting = false;
	public IOSSNSButtonModel(string type = "Line")
	{
		this.type = type;

		if (type == "FaceBook")
		{
			IOSSocialManager.OnFacebookPostResult += this.HandleOnFacebookPostResult;
		}
		else if(type == "Twitter")
		{
			IOSSocialManager.OnTwitterPostResult += this.HandleOnTwitterPostResult;
		}
		IOSSocialManager.OnInstagramPostResult += this.HandleOnInstagramPostResult;
	}

	/// <summary>
	/// Creates the subject on first call; the handlers and the Line image path push to it directly,
	/// so OnPosted must be called before posting or they throw.
	/// </summary>
	public IObservable<bool> OnPosted() {
		return onPosted = onPosted ?? new Subject<bool> ();
	}

	/// <summary>
	/// The static events hold this model, so whoever made it releases it here when done with it.
	/// </summary>
	public void Dispose()
	{
		IOSSocialManager.OnFacebookPostResult -= this.HandleOnFacebookPostResult;
		IOSSocialManager.OnTwitterPostResult -= this.HandleOnTwitterPostResult;
		IOSSocialManager.OnInstagramPostResult -= this.HandleOnInstagramPostResult;
	}

	public void PostMessage(string message = "")
	{
		// A call made while a FaceBook or Twitter post still awaits its result is ignored.
		if (posting)
		{
			return;
		}
		posting = true;
		
		if (type == "FaceBook")
		{
			ISN_Singleton<IOSSocialManager>.Instance.FacebookPost(message, null, null);
		}
		else if(type == "Twitter")
		{
			ISN_Singleton<IOSSocialManager>.Instance.TwitterPost(message, null, null);
		}
		else
		{
			Util.SendLineMessage(message);
			posting = false;
		}
	}
	
	public void PostMesageAndImage(Texture2D tex, string message = "")
	{
		if (posting)
		{
			return;
		}
		posting = true;
		
		if (type == "FaceBook")
		{
			ISN_Singleton<IOSSocialManager>.Instance.FacebookPost(message, string.Empty, tex);
		}
		else if(type == "Twitter")
		{
			ISN_Singleton<IOSSocialManager>.Instance.TwitterPost(message, string.Empty, tex);
		}
		else
		{
			Util.SendLineMessage(message);
			posting = false;
			onPosted.OnNext(true);
		}
	}

	void HandleOnInstagramPostResult (ISN_Result res) {
		if (res.IsSucceeded) {		
			onPosted.OnNext(true);
			Debug.LogError ("画像付きシェア成功");

		} else {
			onPosted.OnNext(false);
			Debug.LogError ("画像付きシェア失敗");
		}
		posting = false;
	}
	
	void HandleOnTwitterPostResult (ISN_Result res) {		
		if (res.IsSucceeded) {
			onPosted.OnNext(true);
			Debug.Log ("twitter送信成功");
		} else {
			onPosted.OnNext(false);
			Debug.Log ("twitter送信失敗");
		}
		posting = false;
	}

	void  HandleOnFacebookPostResult (ISN_Result res) {		
		if (res.IsSucceeded) {
			onPosted.OnNext(true);
			Debug.Log ("facebook送信成功");
		} else {
			 onPosted.OnNext(false);
			Debug.Log ("facebook送信失敗");
		}
		posting = false;
	}

}
