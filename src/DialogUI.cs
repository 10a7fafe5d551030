/*
 * Presents one dialog created by DialogController. Setters fill the title, message, image, buttons
 * and the work-detail fields, and button clicks go back to DialogController.OnClicked with the
 * yes/no choice. Closing goes through the DialogModel handed to init, which OnDestroy releases.
 * The dialog's image can also be shared to an SNS target through AndroidSNSButtonModel, with a
 * message chosen per character.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class DialogUI:MonoBehaviour {
	[SerializeField]
	private Image bg;

	[SerializeField]
	private Image dialogSprite;

	[SerializeField]
	private Text title;

	[SerializeField]
	private Text message;

	[SerializeField]
	private GameObject normalButtons;
	[SerializeField]
	private GameObject onlyNoButton;

	[SerializeField]
	private GameObject snsButton;


	[SerializeField]
	private Text work_lv;

	[SerializeField]
	private Text work_matsu;

	[SerializeField]
	private Text work_akatsuka;

	[SerializeField]
	private Text work_time;

	[SerializeField]
	private Text reward_EXP;

	[SerializeField]
	private Text reward_Money;

	private DialogModel myDialogModel;
	public DialogModel MyDialogModel {
		get {
			return myDialogModel;
		}
	}

	public GameObject OKButton;
	
	public void init(DialogModel model) {
		myDialogModel = model;

		PlayBeginAnimation ();
	}

	public void ShowTitle(string title = "title"){
		this.title.text = title;
	}

	public void ShowSprite(Sprite sprite){
		dialogSprite.sprite = sprite;
	}

	public void ShowMessage(string message = "message"){
		this.message.text = message;
	}

	/// <summary>
	/// Only hides a group: with yes shown the no-only group is hidden, otherwise the normal yes/no
	/// group is hidden, so whichever group is left active is what appears.
	/// </summary>
	public void ShowButton(bool showYesButton = true){
		if (showYesButton) {
			onlyNoButton.SetActive (false);
			Debug.Log ("ダイヤログの確認ボタン表示");
		} else {
			normalButtons.SetActive (false);
			Debug.Log ("ダイヤログのキャンセルボタンだけ表示する");
		}
	}

	public void ShowSnsButton(bool show = false) {

		snsButton.SetActive (show);
		
	}

	public void ShowWorkLevel(string lv) {

		work_lv.text = "Lv." + lv;

	}
	/// <summary>
	/// A price of "0" hides the field instead of showing a zero; ShowWorkBuyMoney handles the
	/// akatsuka field the same way.
	/// </summary>
	public void ShowWorkBuyMatsu(string matsu) {

		if (matsu == "0") {
			work_matsu.gameObject.SetActive (false);
		} else {
			work_matsu.text = "松 " + matsu;
		}
	}
	public void ShowWorkTime(string time) {

		work_time.text = "所要時間:" + time + "分";

	}
	public void ShowWorkBuyMoney(string money) {
		
		if (money == "0") {
			work_akatsuka.gameObject.SetActive (false);
		} else {
			work_akatsuka.text = "赤塚札 " + money;
		}
	}
	public void ShowRewardExp(string exp) {

		reward_EXP.text = "+" + exp;
		
	}
	public void ShowRewardMoney(string money) {
		
		reward_Money.text = "+" + money;
		
	}

	/// <summary>
	/// The shared image is the texture behind the dialog's sprite, not a screen capture. Each known
	/// target name builds its own model, posts and closes the dialog; an unknown name does nothing
	/// and leaves the dialog open.
	/// </summary>
	public void OnClickShareButton(string shareTargetName){

		string titleText = title.text;
		string snsMessage = SelectSnsMessage ();
		Texture2D screenImage = dialogSprite.sprite.texture;

		if (shareTargetName == "FaceBook") {
			var model = new AndroidSNSButtonModel ("FaceBook");
			model.PostMesageAndImage (screenImage , snsMessage, titleText);
			model = null;

			myDialogModel.CloseDialog ();
		} else if (shareTargetName == "Twitter") {
			var model = new AndroidSNSButtonModel ("Twitter");
			model.PostMesageAndImage (screenImage , snsMessage, titleText);
			model = null;

			myDialogModel.CloseDialog ();
		} else if (shareTargetName == "Line") {
			var model = new AndroidSNSButtonModel ("Line");
			model.PostMesageAndImage (screenImage , snsMessage, titleText);
			model = null;

			myDialogModel.CloseDialog ();
		}
	}


	private void PlayBeginAnimation(){
		Debug.Log ("show dialog");
	}

	private void playCloseAnimation(){
		Debug.Log ("close dialog");

	}

	/// <summary>
	/// The purchase-confirmation title plays no sound on yes, leaving the sound to the purchase,
	/// while other dialogs play the button sound on yes. No plays the close sound in both cases,
	/// and the choice is always forwarded to DialogController.
	/// </summary>
	public void OnClickedAnyButton(bool isYes) {
		if (title.text != "購入確認") {
			if (isYes) {
				PlayButtonSE ();
			} else {
				Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
			}
		} else {
			if (!isYes) {
				Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
			}
		}
		Linker.Get<DialogController> ().OnClicked (isYes);
	}

	/// <summary>
	/// dontPlaySE lets a caller close without the close sound. A null model means init never ran or
	/// the model was already released, so the method only warns.
	/// </summary>
	public void OnClickCloseDialog(bool dontPlaySE = false){
		if (myDialogModel == null) {
			Debug.LogWarning ("dialog model is null");
			return;
		}
		if(!dontPlaySE)
		Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
		myDialogModel.CloseDialog ();
	}

	private void PlayButtonSE() {

		Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();

	}

	private void OnDestroy() {
		myDialogModel = null;
	}

	/// <summary>
	/// Picks the share text by MainSceneController.SelectedCharacter; any name outside the six
	/// cases gives an empty message.
	/// </summary>
	private string SelectSnsMessage(){

		string characterName = MainSceneController.SelectedCharacter;

		switch(characterName) {
		case "Osomatsu":
			return "【養うアプリ】【え！？養ってくれんの？マジで！？いえーい！君って最高だね！】http://sample-app.example/caring.html #養う #おそ松さん #おそ松";
			
		case "Karamatsu":
			return "【養うアプリ】【俺は多くは語らない。気づいてるだろ？・・・待っているぜ、カラ松ガールズ】http://sample-app.example/caring.html #養う #おそ松さん #カラ松";
			
		case "Choromatsu":
			return "【養うアプリ】【これからちゃんとしていこうと思ってるんだ。だからしばらくよろしくね】http://sample-app.example/caring.html #養う #おそ松さん #チョロ松";
			
		case "Ichimatsu":
			return "【養うアプリ】【・・・それ本気？・・・まあ、猫がイヤじゃないならいいけど】http://sample-app.example/caring.html #養う #おそ松さん #一松";
			
		case "Juushimatsu":
			return "【養うアプリ】【うおおおおおおおおお！マッスルマッスル！ハッスルハッスル！】http://sample-app.example/caring.html #養う #おそ松さん #十四松";
			
		case "Todomatsu":
			return "【養うアプリ】【もぉぉぉ、しょうがないなぁ。僕のこと、養ってくれるんでしょ？】http://sample-app.example/caring.html #養う #おそ松さん #トド松";
			
		default:
			return string.Empty;
		}
	}
}
