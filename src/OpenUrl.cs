/*
 * Opens the inspector-set URL in the platform's default handler when OpenTargetUrl is called.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {
	[SerializeField]
	private string TargetURL;

	public void OpenTargetUrl() 
	{
		Application.OpenURL (TargetURL);
	}
}
