/*
 * Shows the selected character's image, picks a new pose at start and whenever the rooms
 * controller reports a move with a true flag, and plays a tap bounce and floating heart or star
 * marks. ChangePose holds a character asset bundle once the recorded level reaches 5. It then asks
 * the status recorder for the character's type, has it choose a pose and face, and loads the
 * sprite from Resources or from the bundle, or falls back to a serialized default sprite list for
 * listed exceptions. The chosen sprite's pose tag then sets the anchored position, and
 * SelectEffectPos reads the same tags to place effect marks. The tweenRunning flag, cleared by
 * iTween's completion callback, keeps taps from stacking the bounce.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UniRx;


public class NeetUI : MonoBehaviour
{
	[SerializeField] private Image neetImage;
	[SerializeField] private GameObject heart;
	[SerializeField] private GameObject star;
	private TweenAnimationConsole tween;
	[SerializeField] private List<Sprite> defalutSpecialClotheImage;
	/// <summary>
	/// Created lazily by OnClickedNeet; until something subscribes, OnClick has nothing to notify.
	/// </summary>
	private Subject<Unit> onClicked = null;
	private IDisposable showedTween = null;
	/// <summary>
	/// Set in ShowTapAnimaiton and cleared only by ShowedTapAnimation; while true, taps still
	/// notify subscribers but skip the sound and bounce.
	/// </summary>
	private bool tweenRunning = false;

	private NeetModel myNeetModel;
	public NeetModel MyNeetModel {
		get {
			return this.myNeetModel;
		}
	}
	/// <summary>
	/// Cached so repeated ChangePose calls reuse one bundle; replaced when its name differs from
	/// the selected character.
	/// </summary>
	private AssetBundle nowAssetBundle;

	public string NeetSpriteName {
		get {
			// Reads the name of whichever sprite ChangePose or UseDefalutImages last assigned.
			return this.neetImage.sprite.name;
		}
	}

	void Start ()
	{
		// Only a true flag triggers a new pose; AddTo ends the subscription with this GameObject.
		Linker.Get<RoomsController>()
			.OnRoomMoved()
			.Subscribe(toliving => 
		{
			if(toliving){
				this.ChangePose();
			}
		})
			.AddTo(this.gameObject);

		this.tween = Linker.Get<TweenConsoleCreater>().Add 
			(this.gameObject);
		this.tween.TargetObject = this.gameObject;
		this.tweenRunning = false;
		// Sets an initial pose here so the image is chosen before the first room move.
		this.ChangePose();
	}

	public void init(NeetModel model , string name){
		this.myNeetModel = model;
		// The name is passed to the model's own init after the reference is stored.
		myNeetModel.init(name);
	}

	public IObservable<Unit> OnClickedNeet(){
		return this.onClicked ?? (this.onClicked = new Subject<Unit>());
	}

	/// <summary>
	/// Subscribers are notified on every tap, even while the bounce is still playing.
	/// </summary>
	public void OnClick(){
		if(this.onClicked != null){
			this.onClicked.OnNext(Unit.Default);
		}

		if(this.tweenRunning){
			Debug.Log("neet tween is running");
			return;
		}
		Linker.Get<AudioPlayerConsole>().PlayTapNeetSE();
		this.ShowTapAnimaiton();
	}

	public void ShowNeetClosenessEffect(NeetType.PopupMark popupMark){
		// Blank shows nothing; Heart or Star spawn 3 or 4 marks, since the int overload of
		// Random.Range excludes its upper bound.
		if(popupMark == NeetType.PopupMark.Blank){
			Debug.Log("親密度上がるエフェクト出さない");
			return;
		}else if(popupMark == NeetType.PopupMark.Heart){
			this.CreateEffectMark(this.heart , UnityEngine.Random.Range(3 , 5));
		}else if(popupMark == NeetType.PopupMark.Star){
			this.CreateEffectMark(this.star , UnityEngine.Random.Range(3 , 5));
		}
	}

	private void ShowTapAnimaiton(){
		if(this.tweenRunning){
			return;
		}
		this.tweenRunning = true;
		// Snaps scale to 1.93, then eases elastically to 2 over 0.6 s; iTween calls
		// ShowedTapAnimation by name on this GameObject, so that private method must keep its
		// name.
		this.gameObject.transform.localScale = Vector3.one * 1.93f;
		iTween.ScaleTo (this.gameObject, iTween.Hash (
			"scale", Vector3.one * 2f,
			"time", 0.6f,
			"easeType", "easeOutElastic" ,
			"oncomplete" , "ShowedTapAnimation" ,
			"oncompletetarget" , this.gameObject
		));
	}

	private void ShowedTapAnimation(){
		tweenRunning = false;
	}

	public void ChangePose(){

		//Lv5以上だったら現在キャラのアセットバンドルをゲット
		if(GameModel.Get<StatusDataRecorder>().Level >= 5){
			// Below level 5 no bundle is fetched, so bundle-based poses reach the null check below
			// and leave the previous sprite and position in place.
			if(this.nowAssetBundle == null){
				nowAssetBundle = Linker.Get<Download>().GetAssetBundle( MainSceneController.SelectedCharacter.ToLower());
			}else{
				// A cached bundle whose name differs from the selected character is dropped and
				// requested again.
				if(this.nowAssetBundle.name != MainSceneController.SelectedCharacter){
					this.nowAssetBundle = null;
					nowAssetBundle = Linker.Get<Download>().GetAssetBundle( MainSceneController.SelectedCharacter.ToLower());
				}
			}
		}

		//ポーズに合わせて画像とEditor上のポジションを変更
		Linker.Get<FukidashiController>().CloseShowingFukidashi();
		NeetType neet = GameModel.Get<StatusDataRecorder>().GetNeet(MainSceneController.SelectedCharacter);
		// LotPoseFace runs before FileName is read, so the name reflects the pose and face it
		// chose.
		neet.LotPoseFace();
		Debug.Log("Pose:" + neet.Pose.nameJP + ", FileName:" + neet.FileName);
		if(neet.FileName.IndexOf("_c01") >= 1){
            this.neetImage.sprite = Resources.Load<Sprite>("Neets/" + MainSceneController.SelectedCharacter + "/" + neet.FileName);
		}else{
			// Returning here skips SetNativeSize and the positioning below.
			if(this.nowAssetBundle == null){
				Debug.LogWarning("キャラのアセットバンドルはnull");
				return;
			}
			
			// "_c08" names, names without an "_f" tag and the exact names listed next all use the
			// default sprite and return before positioning; UseDefalutImages sizes the image
			// itself.
			if(neet.FileName.IndexOf("_c08") != -1){
				this.UseDefalutImages();
				return;
			}

			if(neet.FileName.IndexOf("_f") == -1){
				this.UseDefalutImages();
				return;
			}

			if(neet.FileName == "choromatsu_p05_c07_f01" ||
			   neet.FileName == "choromatsu_p05_c07_f02" ||
			   neet.FileName == "choromatsu_p05_c07_f03" ||
			   neet.FileName == "choromatsu_p05_c07_f04" ||
			   neet.FileName == "choromatsu_p05_c07_f05"){
				this.UseDefalutImages();
				return;
			}

			if(neet.FileName == "osomatsu_p08_c06_f08"){
				this.UseDefalutImages();
				return;
			}


			if(neet.FileName == "karamatsu_p05_c07_f01" ||
			   neet.FileName == "karamatsu_p05_c07_f03" ||
			   neet.FileName == "karamatsu_p05_c07_f04"){
				this.UseDefalutImages();
				return;
			}

			if(neet.FileName == "todomatsu_p05_c07_f01" ||
			   neet.FileName == "todomatsu_p05_c07_f02" ||
			   neet.FileName == "todomatsu_p05_c07_f03"||
			   neet.FileName == "todomatsu_p05_c07_f04"||
			   neet.FileName == "todomatsu_p05_c07_f05"){
				this.UseDefalutImages();
				return;
			}
			Sprite nextSprite = nowAssetBundle.LoadAsset<Sprite>(neet.FileName);
			// A name missing from the bundle falls back to the default sprite, but unlike the
			// cases above it still goes on to positioning.
			if(nextSprite != null){
				this.neetImage.sprite = nextSprite;
			}else{
				Debug.LogError("画像がnull");
				this.UseDefalutImages();
			}
		}
		// After native sizing, the first matching pose rule sets the position; a name matching
		// none keeps the current position.
		this.neetImage.SetNativeSize();

		//ポーズ被り防止用のサイズ調整
			if(this.neetImage.sprite.name == "karamatsu_p10_c07_f01" ||
			   this.neetImage.sprite.name == "karamatsu_p10_c07_f02" ||
			   this.neetImage.sprite.name == "karamatsu_p10_c07_f03" ||
			   this.neetImage.sprite.name == "karamatsu_p10_c07_f04" ||
			   this.neetImage.sprite.name == "karamatsu_p10_c07_f05"){
				// These five exact names are checked before the general "_p10" rule, so they get
				// this spot instead of (80, -50).
				this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(211f, -50f, 0f);
				return;
			}
			if(this.neetImage.sprite.name.IndexOf("_p05") > 0){
				this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(50f , -250f , 0f);
				return;
			}
			if(this.neetImage.sprite.name.IndexOf("_p01") > 0 ||
			   this.neetImage.sprite.name.IndexOf("_p02") > 0 ||
			   this.neetImage.sprite.name.IndexOf("_p09") > 0 ||
			   this.neetImage.sprite.name.IndexOf("_p10") > 0 ||
			   this.neetImage.sprite.name.IndexOf("_p11") > 0 ){
				this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(80f , -50f , 0f);
				return;
			}
			if(this.neetImage.sprite.name.IndexOf("_p04") > 0 ||
			   this.neetImage.sprite.name.IndexOf("_p03") > 0 ){
				// The same pose tags sit at a different x for one character: 30 instead of 100.
				if(MainSceneController.SelectedCharacter == "Choromatsu"){
					this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(30, -200, 0.0f);
					return;
				}else{
					this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(100 , -200 , 0.0f);
					return;
				}
			}
	}
	
	/// <summary>
	/// Each clone is parented to this object's parent, placed by SelectEffectPos, rises 50 to 100
	/// units over 1 s while shaking on z, and is destroyed when its move completes; number defaults
	/// to 1.
	/// </summary>
	private void CreateEffectMark(GameObject markType , int number = 1){
		for(int i = 0; i < number; i++){
			GameObject effect = Linker.Get<CloneObjectCreater>().Create(markType , this.gameObject.transform.parent);
			effect.GetComponent<RectTransform>().anchoredPosition3D = this.SelectEffectPos();
			Vector3 pos = effect.GetComponent<RectTransform>().anchoredPosition3D;
			TweenAnimationConsole tween = effect.GetComponent<TweenAnimationConsole>();
			tween.TargetObject = effect;
			tween.Time = 1.0f;
			tween.TargetPos = new Vector3(pos.x , pos.y + UnityEngine.Random.Range(50f , 100f) , 0.0f);
			TweenMove move = tween.PlayMoveAnimation(true);
			move.OnMoved()
				.Subscribe(_ => {
					Destroy(effect);
				})
					.AddTo(effect);
			iTween.ShakeRotation(effect , iTween.Hash(
				"z" , 5 ,
				"time" , 1.0f
			));
		}

	}

	/// <summary>
	/// Takes the first sprite whose name contains the lowercased selected character; if none
	/// matches, the current sprite stays.
	/// </summary>
	private void UseDefalutImages(){
		string selectedCharacter = MainSceneController.SelectedCharacter.ToLower();
		foreach(Sprite sprite in this.defalutSpecialClotheImage){
			if(sprite.name.IndexOf(selectedCharacter) != -1){
				this.neetImage.sprite = sprite;
				this.neetImage.SetNativeSize();
				break;
			}
		}
	}

	/// <summary>
	/// Uses the same pose tags as ChangePose; e.g. a "_p05" sprite gets x between -294 and -127,
	/// and poses matching no rule get the origin.
	/// </summary>
	private Vector3 SelectEffectPos(){
		//浴衣用のポジション調整
		if(this.neetImage.sprite.name.IndexOf("_p05") > 0){
			return new Vector3(UnityEngine.Random.Range(-294 , -127) , UnityEngine.Random.Range(-29f , -39f) , 0f);
		}else if(this.neetImage.sprite.name.IndexOf("_p01") > 0 ||
			       this.neetImage.sprite.name.IndexOf("_p02") > 0 ||
				   this.neetImage.sprite.name.IndexOf("_p09") > 0 ||
				   this.neetImage.sprite.name.IndexOf("_p10") > 0 ||
			       this.neetImage.sprite.name.IndexOf("_p11") > 0){
			return new Vector3(UnityEngine.Random.Range(-200f , 200f) , UnityEngine.Random.Range(0f , -150f) , 0f);
		}else if(this.neetImage.sprite.name.IndexOf("_p04") > 0 ||
			     this.neetImage.sprite.name.IndexOf("_p03") > 0 ){
			return new Vector3(UnityEngine.Random.Range(-72f , 222f) , UnityEngine.Random.Range(130f , 180f) , 0f);
		}
		return new Vector3(0f , 0f , 0f);
	}
	
	void OnDestroy () {
		// Clears the model reference when this component is destroyed.
		this.myNeetModel = null;
	}
}
