/*
 * Destroys its own GameObject once the length of the attached AudioSource's clip has passed after
 * Start.
 */
using UnityEngine;
using System.Collections;

public class AudioDestroyHelper : MonoBehaviour {

	IEnumerator Start () {

		var audio = this.GetComponent<AudioSource> ();

		yield return new WaitForSeconds (audio.clip.length);
		
		// 自分の破棄
		GameObject.Destroy (this.gameObject);
	}
	
}
