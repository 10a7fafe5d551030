/*
 * Signals OnClose for a logo page, at once on start when Level is below 5, otherwise when
 * TryOnCloseLogo is called.
 */
using UnityEngine;
using UniRx;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogoPageController : MonoBehaviour {


	private Subject<Unit> onClose;

	public IObservable<Unit> OnClose ()
	{
		return onClose ?? (onClose = new Subject<Unit> ());
	}

	#region Unity lifecycle

	// Use this for initialization
	void Start ()
	{
		if (GameModel.Get<StatusDataRecorder> ().Level < 5) {
			// OnNext is called on the field directly, so OnClose must have been called before
			// Start runs.
			this.onClose.OnNext (Unit.Default);
		}
	}

	#endregion

	public void TryOnCloseLogo(){
		this.onClose.OnNext (Unit.Default);
	}
}
