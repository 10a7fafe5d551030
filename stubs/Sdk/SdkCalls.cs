// Stand-in support shared by the SDK stand-ins (no real library): one record of what the game asked of the SDKs.
using System.Collections.Generic;

public static class SdkCalls
{
	// Every request the game made of an SDK stand-in, in order, e.g. "SPFacebook.Login publish_actions".
	public static readonly List<string> Recorded = new List<string>();

	internal static void Record(string call)
	{
		Recorded.Add(call);
		UnityEngine.Debug.Log("[SDK] " + call);
	}
}
