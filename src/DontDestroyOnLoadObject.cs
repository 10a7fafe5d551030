/*
 * Keeps this component's object alive across scene loads from Awake onward.
 */
using UnityEngine;

public class DontDestroyOnLoadObject : MonoBehaviour
{
	void Awake ()
	{
		DontDestroyOnLoad (this);	
	}
}
