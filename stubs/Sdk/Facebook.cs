// Stand-in for the Android native plug-in's Facebook wrapper SPFacebook and its results (FB_LoginResult,
// FB_PostResult). It records what the game asks. The login dialog stays open (LoginPending) until the user answers
// it through AnswerLogin; a post is recorded and reported done on a later frame.
using System;
using UnityEngine;

public class FB_LoginResult
{
	public bool IsSucceeded { get; }
	public FB_LoginResult(bool succeeded) { IsSucceeded = succeeded; }
}

public class FB_PostResult
{
	public bool IsSucceeded { get; }
	public FB_PostResult(bool succeeded) { IsSucceeded = succeeded; }
}

public class SPFacebook : SA_Singleton<SPFacebook>
{
	public static event Action OnInitCompleteAction;
	public static event Action<FB_LoginResult> OnAuthCompleteAction;
	public static event Action<FB_PostResult> OnPostingCompleteAction;

	// True while the login dialog waits for the user (for the player).
	public static bool LoginPending { get; private set; }

	public bool IsLoggedIn { get; private set; }

	public void Init()
	{
		SdkCalls.Record("SPFacebook.Init");
		Engine.Later(() => OnInitCompleteAction?.Invoke());
	}

	public void Login(params string[] scopes)
	{
		SdkCalls.Record("SPFacebook.Login " + string.Join(",", scopes));
		LoginPending = true;
	}

	// The user's answer to the pending login dialog (for the player).
	public static void AnswerLogin(bool accepted)
	{
		if (!LoginPending)
			return;
		LoginPending = false;
		SdkCalls.Record("SPFacebook login answered " + accepted);
		Engine.Later(() =>
		{
			Instance.IsLoggedIn = accepted;
			OnAuthCompleteAction?.Invoke(new FB_LoginResult(accepted));
		});
	}

	public void PostImage(string message, Texture2D image)
	{
		SdkCalls.Record("SPFacebook.PostImage " + message + " [" + (image == null ? "no image" : image.name) + "]");
		Engine.Later(() => OnPostingCompleteAction?.Invoke(new FB_PostResult(true)));
	}
}
