/*
 * Animates a dropped coin. On Start it moves to a random offset and becomes tappable when that
 * move ends. After three seconds or a tap, whichever comes first, it flies to y 500 and passes
 * itself to MainSceneController.CollectionCoin.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class CoinUI:MonoBehaviour {
	private TweenAnimationConsole tween;
	private bool canTouch;
	private CoinModel myCoinModel;

	public CoinModel MyCoinModel {
		get { 
			return myCoinModel;
		}
	}

	/// <summary>
	/// Disposed when the collect animation starts, so a tap before three seconds keeps the timer
	/// from starting a second collection.
	/// </summary>
	private System.IDisposable countdown;

	public void init(CoinModel model) {
		myCoinModel = model;
	}

	private void Start(){
		tween = Linker.Get<TweenConsoleCreater> ().Add (this.gameObject);
		PlayBeginAnimation ();

		countdown = Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe (_ => {
			PlayCollectAnimaiton ();
		}).AddTo (gameObject);
	}

	private void PlayBeginAnimation(){
		// The target has x between -100 and 100 and y between -100 and -50, and is reached in 0.2
		// seconds.
		tween.TargetPos = new Vector3 (
			UnityEngine.Random.Range (-100.0f, 100.0f),
			UnityEngine.Random.Range (-50.0f, -100.0f), 
			0f);
		tween.TargetObject = this.gameObject;
		tween.Time = 0.2f;

		var aniEvents = tween.PlayMoveAnimation (false);
		aniEvents.OnMoved ().Subscribe (_ => {
			canTouch = true;
		}).AddTo (gameObject);
	}

	private void PlayCollectAnimaiton () {
		countdown.Dispose ();
		canTouch = false;

		tween.TargetPos = new Vector3 (0f, 500f, 0f);
		tween.TargetObject = this.gameObject;
		tween.Time = 0.5f;
		var aniEvents = tween.PlayMoveAnimation (false);
		aniEvents.OnMoved ().Subscribe (_ => {
			Debug.Log ("coin collected");

			Linker.Get<MainSceneController>().CollectionCoin(this);
		}).AddTo (this);
	}

	/// <summary>
	/// canTouch is cleared before collecting, so a second tap during the flight or before landing
	/// is ignored.
	/// </summary>
	public void OnClickCoin() {
		if (!canTouch) {
			Debug.Log ("コインクリックできない");
			return;
		}

		canTouch = false;
		PlayCollectAnimaiton ();
	}

	private void OnDestroy() {
		myCoinModel = null;
	}
}
