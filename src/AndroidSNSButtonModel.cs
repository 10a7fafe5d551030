using UnityEngine;

/// <summary>
/// Shares through Facebook, Twitter or a generic Android share intent, chosen by the type string
/// given at construction.
/// </summary>
public class AndroidSNSButtonModel : System.IDisposable
{
	System.Action fbCallBack;
	string type = string.Empty;

	public AndroidSNSButtonModel(string type = "Line")
	{
		this.type = type;

		if (type == "FaceBook")
		{
			// Only the "FaceBook" type subscribes, so Dispose unsubscribes under the same check;
			// the model disposes itself once its post is done or its login fails.
			SPFacebook.OnAuthCompleteAction += FacebookAuthComplete;
			SPFacebook.OnPostingCompleteAction += FacebookPostingComplete;
		}
	}

	public void Dispose()
	{
		if (type == "FaceBook")
		{
			SPFacebook.OnAuthCompleteAction -= FacebookAuthComplete;
			SPFacebook.OnPostingCompleteAction -= FacebookPostingComplete;
		}
	}

	void FacebookAuthComplete(FB_LoginResult obj)
	{
		Debug.Log("AndroidSNSButtonModel FacebookAuthComplete " + obj.IsSucceeded + " " + (fbCallBack != null ));
		if (obj.IsSucceeded && fbCallBack != null)
		{
			fbCallBack();
		}
		// Cleared on every auth result, success or not; a failed login ends this model's share, and
		// the next share makes a new model.
		fbCallBack = null;
		if (!obj.IsSucceeded)
		{
			Dispose();
		}
	}

	void FacebookPostingComplete(FB_PostResult obj)
	{
		Debug.Log("AndroidSNSButtonModel FacebookPostingComplete " + obj.IsSucceeded);
		Dispose();
	}

	void FacebookTryPostImage(Texture2D tex, string message = "")
	{
		System.Action call = () =>
		{
			Debug.Log("AndroidSNSButtonModel FacebookTryPostImage Post");
			SPFacebook.Instance.PostImage(message, tex);
		};


		// A pending callback means a login is already in flight; a second request is dropped
		// rather than queued.
		if (fbCallBack != null)
		{
			Debug.Log("AndroidSNSButtonModel FacebookTryPostImage callback not null");
			return;
		}

		if (SPFacebook.Instance.IsLoggedIn)
		{
			Debug.Log("AndroidSNSButtonModel FacebookTryPostImage Login post");
			call();
		}
		else
		{
			Debug.Log("FacebookTryPostImage Try Login");
			// The post runs from FacebookAuthComplete once login succeeds.
			fbCallBack = call;
			SPFacebook.Instance.Login(new string[] { "publish_actions" });
		}
	}

	public void PostMesage(string message = "")
	{
		Debug.Log("post message");
	}
	public void PostMesageAndImage(Texture2D tex, string message = "", string title = "")
	{
		if (type == "FaceBook")
		{
			FacebookTryPostImage(tex, message);
		}
		else if(type == "Twitter")
		{
			AndroidSocialGate.StartShareIntent(title, message, tex, "twi");
		}
		else
		{
			// Any type other than "FaceBook" or "Twitter", including the default "Line", goes to
			// an untargeted share intent.
			AndroidSocialGate.StartShareIntent(title, message, tex, string.Empty);
		}
	}
}
