/*
 * Controls a home screen that slides one object between a living room and a work room in response
 * to flicks, and updates the money, matsu, level and experience shown in its status UI. A flick is
 * ignored while a move is running or a dialog is open; otherwise the icons are hidden, a
 * 0.6-second tween runs, and its completion callback clears the static moving flag and shows that
 * room's icons again. Count-up and count-down coroutines animate the money and matsu figures, and
 * the icon handlers open other pages through MainSceneController or capture the screen for
 * sharing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using UnityEngine.UI;

public class RoomsController : MonoBehaviour {

	#region private field

	[SerializeField]
	private float maxMoveDistance;
	[SerializeField]
	private float minMoveDistance;

	[SerializeField]
	private GameObject workRoomicons;
	[SerializeField]
	private GameObject cameraicon;
	[SerializeField]
	private GameObject shopicon;
	[SerializeField]
	private GameObject leftArrow;
	[SerializeField]
	private GameObject rightArrow;

	[SerializeField]
	private SliderBarConsole expBar;

	[SerializeField]
	private Text money;

	[SerializeField]
	private Text matsu;

	[SerializeField]
	private Text level;

	public Transform MoveObject;
	public Transform CoinsPool;
	public Transform FukidashiBox;
	public Transform brotherBox;
	public Transform TimerBox;
	public Transform WorkingItemPos;

	/// <summary>
	/// Static, so every instance sees the same value and it outlives this one; set when a move
	/// starts and cleared only in the tween's completion callback or when no move is possible.
	/// </summary>
	private static bool moving = false;
	private Subject<bool> onRoomMoved;

	#endregion

	/// <summary>
	/// Static room state exposed through InLivingRoom; Start resets it to true.
	/// </summary>
	private static bool inLivingRoom = true;
	public static bool InLivingRoom {
		get {
			return inLivingRoom;
		}
	}

	public IObservable<bool> OnRoomMoved(){
		return onRoomMoved ?? (onRoomMoved = new Subject<bool> ());
	}

	public SliderBarConsole ExpBar{ get { return expBar; } }

	#region Unity lifecycle
	// Use this for initialization
	IEnumerator Start () {
		inLivingRoom = true;

		// Flicks are forwarded only while MainSceneController.CanFlick is true; the subscription
		// ends with this component.
		Linker.Get<TouchScreenListener> ().OnFlick ()
			.Subscribe (distance => {
				if(MainSceneController.CanFlick){
					MoveHomePage(distance);
				}
			})
			.AddTo (this);

		//status uiが更新されない事への対処
		yield return new WaitForSeconds (0.0001f);
		// Reached on a later frame than the one Start began in, since WaitForSeconds resumes no
		// earlier than the next frame.
		Linker.Get<MainSceneController> ().UpdateStatusUI (isInit: true, runUpdateLevel: false);

	}
	#endregion

	/// <summary>
	/// ホームページのキャラを動かす
	/// </summary>
	/// <param name="distance">Distance.</param>
	public void MoveHomePage(float distance){
		// This early return leaves moving untouched, so a running move keeps the lock.
		if(moving ||  Linker.Get<DialogController>().DialogOn){
			return;
		}
		moving = true;

		Linker.Get<FukidashiController> ().CloseShowingFukidashi ();

        // A negative distance in the living room goes to the work room and a positive one in the
        // work room goes back; every other case, zero included, releases the lock at once.
        if (inLivingRoom && distance < 0)
        {
            ShowAllIcons(false);
			Linker.Get<RewardBrotherController> ().DestroyBrother ();
			MoveToWorkRoom ();
		} else if (!inLivingRoom && distance > 0) {
			
			ShowAllIcons (false);
			MoveToLivingRoom ();
		} else {
			Debug.LogWarning("cant move");
			moving = false;
			
		}
	}

	private void MoveToLivingRoom ()
	{
		TweenAnimationConsole console = Linker.Get<TweenAnimationConsole> ();
		console.TargetObject = MoveObject.gameObject;
		// The living room sits at the maxMoveDistance x position and the work room at
		// minMoveDistance; y is 72.18 in both.
		console.TargetPos = new Vector3 (maxMoveDistance, 72.18f, 0);
		console.Time = 0.6f;

		TweenMove tweenMove = console.PlayMoveAnimation ();
		tweenMove.OnMoved()
			.Subscribe (_ => {
				inLivingRoom = true;
				//ここで石OKにしないと、ブラザーが饒舌になる。
				Linker.Get<RewardBrotherController> ().RunTimeCounter ();
				moving = false;
				cameraicon.SetActive (true);
				rightArrow.SetActive (true);
				Debug.Log ("moved to living room");
			})
			.AddTo (tweenMove);

		// Only this direction emits OnRoomMoved, and it emits as the tween starts rather than when
		// it ends.
		if (onRoomMoved != null) {
			onRoomMoved.OnNext (true);
		}

	}

	private void MoveToWorkRoom ()
	{
		TweenAnimationConsole console = Linker.Get<TweenAnimationConsole> ();
		console.TargetObject = MoveObject.gameObject;
		console.TargetPos = new Vector3 (minMoveDistance,72.18f,0);
		console.Time = 0.6f;

		TweenMove tweenMove = console.PlayMoveAnimation ();
		tweenMove.OnMoved()
			.Subscribe (_ => {
				inLivingRoom = false;
				moving = false;
				// Only the work-room icons and the left arrow come back; the camera icon and right
				// arrow stay hidden until a move to the living room.
				workRoomicons.SetActive (true);
				leftArrow.SetActive (true);
				Debug.Log ("moved to work room");
			})
			.AddTo (tweenMove);
	}

	/// <summary>
	/// Exp colorスライダーバーの更新
	/// </summary>
	/// <param name="percent">Percent.</param>
	public void UpdateExpBar (float percent)
	{
		this.expBar.RunStretchX (percent);
	}
	//お金表示の変更
	public void UpdateMoneyText (int baseValue, int addValue)
	{
		if (addValue == 0) {
			this.money.text = baseValue.ToString ();
		} else if (addValue > 0) {
			StartCoroutine (this.ShowTextAddAnimation (this.money, baseValue, addValue));

		} else {
			StartCoroutine (this.ShowTextMinusAnimation (this.money, baseValue, addValue));
		}
	}

	// matsuの表示の更新
	public void UpdateMatsuText (int baseValue, int addValue)
	{
		if (addValue == 0) {
			this.matsu.text = baseValue.ToString ();
		} else if (addValue > 0) {
			StartCoroutine (this.ShowTextAddAnimation (this.matsu, baseValue, addValue));

		} else {
			StartCoroutine (this.ShowTextMinusAnimation (this.matsu, baseValue, addValue));
		}
	}

	/// <summary>
	/// UpdateLevelLv.の表示を更新
	/// </summary>
	/// <param name="value">Value.</param>
	public void UpdateLevel(int value){
		level.text = value.ToString ();
		Debug.LogWarning ("defult level  " + level.text);
		Debug.LogWarning ("代入level " + value);
	}

	/// <summary>
	/// betマネー加算アニメーション
	/// </summary>
	/// <returns>The text add animation.</returns>
	/// <param name="target">Target.</param>
	/// <param name="baseValue">Base value.</param>
	/// <param name="addValue">Add value.</param>
	IEnumerator ShowTextAddAnimation (Text target, int baseValue, int addValue)
	{

		// Steps by 1 below 10, otherwise by a tenth of addValue, one step every 0.05 seconds, with
		// a final correction for any remainder. E.g. 25: the step is 2, base+2 up to base+24 are
		// shown, then the overshoot to 26 triggers the correction to base+25. For 30 the last tick
		// already shows base+30, so no correction runs.
		int unitValue = addValue;

		if (unitValue < 10) {
			unitValue = 1;
		} else {
			//10以上ならば、10単位で数値アップ
			unitValue = unitValue / 10;
		}

		int plusValue = unitValue;

		while (true) {
			//10単位で数値を上昇させていくけど、細かい数字になったらその通りに上昇させる
			yield return new WaitForSeconds (0.05f);
			int value = baseValue + plusValue;
			target.text = value.ToString ();
			plusValue += unitValue;
			if (addValue < plusValue) {
				if (plusValue - unitValue < addValue) {
					value += addValue - (plusValue - unitValue);
					target.text = value.ToString ();
				}
				break;
			}
		}
	}

	/// <summary>
	/// 減算アニメーション
	/// </summary>
	/// <returns>The text minus animation.</returns>
	/// <param name="target">Target.</param>
	/// <param name="baseValue">Base value.</param>
	/// <param name="minusValue">Minus value.</param>
	IEnumerator ShowTextMinusAnimation (Text target, int baseValue, int minusValue)
	{
		// Mirrors the add animation with negative steps; integer division truncates toward zero,
		// so -25 gives a step of -2, shows down to base-24 and corrects to base-25. The clamp at
		// zero applies only in that correction step.
		int unitValue = minusValue;
		if (unitValue > -10) {
			unitValue = -1;
		} else {
			unitValue = unitValue / 10;
		}
		int plusValue = unitValue;

		while (true) {
			yield return new WaitForSeconds (0.05f);
			int value = baseValue + plusValue;
			target.text = value.ToString ();
			plusValue += unitValue;
			if (minusValue > plusValue) {
				if (plusValue - unitValue > minusValue) {

					value += minusValue - (plusValue - unitValue);
					if (value < 0) {
						value = 0;
					}
					target.text = value.ToString ();
				}
				break;
			}
		}
	}

	public void ReturnCharacterSelectPage ()
	{
		Linker.Get<MainSceneController> ().CreateCharacterSelectPage (true, gameObject);
	}

	/// <summary>
	/// 仕事リストボタンを押したら仕事リストを表示する処理
	/// </summary>
	public void ShowWorkList ()
	{

		Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();
		Linker.Get<MainSceneController> ().CreateWorkListPage ();
	}

	public void OnClickSettingIcon(){
		Linker.Get<MainSceneController> ().CreateSettingPage ();
	}

	public void OnClickShopIcon(){
		Linker.Get<MainSceneController> ().CreateShopPage ();
	}

	public void OnClickLibraryIcon(){
		Linker.Get<MainSceneController> ().CreateLibraryPage ();
	}

	public void OnClickNewsIcon(){
		GameObject dialog = Linker.Get<DialogController> ().CreateNewsDialog();
		LanteVanAD ad = dialog.AddComponent<LanteVanAD>();
		ad.Show ();
	}

	public void OnClickButton(GameObject button){
		// Attaches a tween console on first use so the lookup below finds one.
		if (button.GetComponent<TweenAnimationConsole> () == null) {
			Linker.Get<TweenConsoleCreater> ().Add (button);
		}

		System.IDisposable showed = null;
		TweenAnimationConsole tween = button.GetComponent<TweenAnimationConsole>(); 
		tween.Time = 0.05f;
		tween.ScaleMultiple = 1.1f;
		tween.TargetObject = button;
		// Plays the scale with false first; the one-shot subscription below plays it again with
		// the default argument when the scale changes, then disposes itself so it reacts only
		// once.
		tween.PlayScaleAnimation(false);

		showed = tween.OnScaleChanged()
			.Subscribe (_ => {
				tween.PlayScaleAnimation();
				showed.Dispose();
			})
			.AddTo(button);

		Debug.Log ("button.name:" + button.name);
		// Branches on the GameObject name, so renaming these buttons in the scene changes which
		// path runs; the arrows play no sound here.
		switch(button.name){
		case "camera":
			Debug.Log ("@ OnCaptureButton()");
			ScreenCapture sc = this.gameObject.GetComponent<ScreenCapture> ();
			if (sc == null) {
				sc = this.gameObject.AddComponent<ScreenCapture> ();
			}

			// Finds the camera by the root path "/Camera"; DidCapture receives the captured
			// texture.
			Camera camera = GameObject.Find ("/Camera").GetComponent<Camera> ();
			Linker.Get<AudioPlayerConsole> ().PlayScreenShotSE();
			sc.Capture (camera, DidCapture);
			break;
		case "right_Arrow":
		case "left_Arrow":
			//音なし
			break;
		default:
			Debug.Log ("@OnClickButton(button:" + button.name + ")");
			Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();
			break;
		}
	}

	private void ShowAllIcons(bool show = true){
		// Only the work-room icons, the camera icon and the arrows are toggled; shopicon is never
		// touched here.
		this.workRoomicons.SetActive (show);
		this.cameraicon.SetActive(show);
		this.leftArrow.SetActive (show);
		this.rightArrow.SetActive (show);
	}

	void DidCapture(Texture2D tex) {
		// The sprite covers the whole texture, with its pivot at the bottom-left corner.
		Sprite s = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), Vector2.zero);

		Linker.Get<DialogController>().CreateSnsDialog(s);

	}


}
