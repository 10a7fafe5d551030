/*
 * Drives one shop entry for a clothing item. init fills the label, icon and price panel from an
 * ItemType, and TryBuy, called on click, routes the click to one of three outcomes: wearing the
 * item, a shortage dialog or a purchase confirmation. A confirmed purchase runs TryBuy →
 * ShowDialog → RunBuy. RunBuy spends the chosen currency, adds the item in StatusDataRecorder,
 * then dresses the shown character through ChangeClothe. Ownership is read from StatusDataRecorder
 * on each call rather than cached, and init must run before TryBuy because TryBuy and the methods
 * it reaches read ClotheType.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class ClotheBuyButton:MonoBehaviour {
	[SerializeField]
	private Text clotheName;
	[SerializeField]
	private Image clotheIcon;
	[SerializeField]
	private GameObject onlyAkatsukaPrice;
	[SerializeField]
	private GameObject akaAndMatsuPrice;
	[SerializeField]
	private GameObject onlyMatsuPrice;
	[SerializeField]
	private GameObject changeClothe;
	[SerializeField]
	private GameObject blocker;
	[SerializeField]
	private Text onlyAkatsukaLabel;
	[SerializeField]
	private Text akaAnadMatsuLabelforAkatsuka;
	[SerializeField]
	private Text akaAnadMatsuLabelforMatsu;
	[SerializeField]
	private Text onlyMatsuLabel;

	/// <summary>
	/// Set only by init for the two placeholder items; ShowUpdateDialog shows its notice only when
	/// this is true.
	/// </summary>
	private bool isUpdateClothe = false;

	public ItemType ClotheType {
		get;
		private set;
	}

	/// <summary>
	/// The two placeholder names get a "???" label and a black-tinted icon and skip the price
	/// panel. For other items, an owned item swaps the price panels for the change button and
	/// returns before the blocker is set. Otherwise exactly one price panel is turned on: both
	/// prices if both are positive, matsu only if matsu is positive, else akatsuka. Example:
	/// akatsuka 300 and matsu 0 shows only the akatsuka panel with 300, and a 0/0 item also lands
	/// in the last branch and shows akatsuka 0.
	/// </summary>
	public void init(ItemType Clothe) {
		ClotheType = Clothe;

		if(Clothe.nameJP == "スペシャル③" || Clothe.nameJP == "スペシャル②")
		{
			clotheName.text = "???";
			clotheIcon.sprite = Resources.Load<Sprite>("Clothes/" + MainSceneController.SelectedCharacter + "/" + Clothe.iconName);
			clotheIcon.color = Color.black;
			isUpdateClothe = true;
		}
		else
		{
			clotheName.text = Clothe.nameJP;
			clotheIcon.sprite = Resources.Load<Sprite>("Clothes/" + MainSceneController.SelectedCharacter + "/" + Clothe.iconName);
			
			if (ShowChangeClotheButton())
			{
				return;
			}
			
			BlockerONOFF();
			
			if (Clothe.matsu > 0 && Clothe.akatsuka > 0)
			{
				akaAndMatsuPrice.SetActive(true);
				akaAnadMatsuLabelforAkatsuka.text = Clothe.akatsuka.ToString();
				akaAnadMatsuLabelforMatsu.text = Clothe.matsu.ToString();
			}
			else if (Clothe.matsu > 0)
			{
				onlyMatsuPrice.SetActive(true);
				onlyMatsuLabel.text = Clothe.matsu.ToString();
			}
			else if (Clothe.akatsuka >= 0)
			{
				onlyAkatsukaPrice.SetActive(true);
				onlyAkatsukaLabel.text = Clothe.akatsuka.ToString();
			}
		}
	}

	/// <summary>
	/// isMatsu picks the currency the click pays with. An owned item is worn instead of bought, so
	/// this button cannot buy it twice. A matsu shortage opens the matsu purchase dialog only when
	/// paying with matsu, and an akatsuka shortage blocks only when paying with akatsuka. Example:
	/// matsu 5, RealMoney 3 and isMatsu false skips the first branch and reaches the confirmation
	/// if VirtualMoney covers the akatsuka price.
	/// </summary>
	public void TryBuy(bool isMatsu = false) {
		var status = GameModel.Get<StatusDataRecorder> ();
		//hole する服 1着のみ, でつ5２こめ以降はしかく。
		if (status.GetHavingItemNum (ClotheType.itemID) > 0) {
			ChangeClothe ();
			return;
		}

		if (ClotheType.matsu > status.RealMoney) {
			if (isMatsu) {
				ShowBuyMatsuDialog ();
				return;
			} 
		} 
		if (ClotheType.akatsuka > status.VirtualMoney && !isMatsu) {
			// 赤塚札が足りない
			Linker.Get<DialogController> ().CreateDialog ("購入できません", "赤塚札が不足しています!!", false, Linker.Get<MainSceneController>().transform.parent);
			return;
		}

		ShowDialog (isMatsu);
	}

	public void ShowLockDialog()
	{
		Linker.Get<DialogController>().CreateDialog("購入できません", "購入必要アイテムが足りません!!", false, Linker.Get<MainSceneController>().transform.parent);
	}
	
	public void ShowUpdateDialog()
	{
		if(isUpdateClothe)
		{
			Linker.Get<DialogController>().CreateDialog("ロック中", "近日アップデート公開予定!!", false, Linker.Get<MainSceneController>().transform.parent);
			return;
		}
	}

	public void PlayButtonSE() {
		Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();
	}

	/// <summary>
	/// Yes sends the player to the matsu shop page and no closes the dialog; AddTo ties the
	/// subscription to the dialog object so it ends when the dialog is destroyed.
	/// </summary>
	private void ShowBuyMatsuDialog() {
		var dialog = Linker.Get<DialogController> ().CreateNoHavingMatsuDialog ();
		dialog.GetComponent<DialogUI> ().MyDialogModel.OnClickedDialogButton ().Subscribe (flag => {
			if(flag){
				Linker.Get<ShopPageController>().OnClickMatsuShop();
			}else{
				dialog.GetComponent<DialogUI> ().MyDialogModel.CloseDialog();
			}
		}).AddTo (dialog);
	}

	/// <summary>
	/// Either answer closes the dialog with its close sound suppressed, and only yes runs the
	/// purchase, before the close.
	/// </summary>
	private void ShowDialog(bool isMatsu) {
		var dialog = Linker.Get<DialogController>().CreateDialog("購入確認", "購入しますか", true, Linker.Get<MainSceneController>().transform.parent);
		dialog.GetComponent<DialogUI>().MyDialogModel.OnClickedDialogButton().Subscribe(yes =>{
			if(yes){
				RunBuy(isMatsu);
			}
			dialog.GetComponent<DialogUI>().OnClickCloseDialog(dontPlaySE:true);
		}).AddTo(dialog);
	}

	/// <summary>
	/// Order matters: the currency is spent and the shop counters refreshed before AddItem, and
	/// ChangeClothe runs after AddItem. ShowChangeClotheButton then finds the item owned and swaps
	/// the price panel for the change button. The success or failure log reads back the owned count
	/// after AddItem. Last, it raises the shown character's closeness by clotheCloseness, checks
	/// auto unlocks for this item and plays the buy sound.
	/// </summary>
	private void RunBuy(bool isMatsu = false) {
		if(isMatsu) {
			GameModel.instance.UseMatsu(ClotheType.matsu);
		}else{
			GameModel.instance.UseVirtualMoney(ClotheType.akatsuka);
		}

		// The shop page may be absent, so its currency display is refreshed only when Linker
		// returns one.
		if(Linker.Get<ShopPageController>() != null) {
			Linker.Get<ShopPageController>().UpdateMatsuAndAkatsuka();
		}

		GameModel.Get<StatusDataRecorder> ().AddItem (ClotheType.itemID, 1);

		if (GameModel.Get<StatusDataRecorder>().GetHavingItemNum(ClotheType.itemID) >= 1) {
			Debug.LogError("服購入成功 " + ClotheType.nameJP);
			Debug.LogError("服id " + ClotheType.itemID);
		} else {
			Debug.LogError("服購入失敗 " + ClotheType.nameJP);
		}

		//買った瞬間に、服を着替える。
		ChangeClothe ();
		ShowChangeClotheButton ();

		Linker.Get<FukidashiController> ().SelectClotheFukidashi (ClotheType);
		MainSceneController.ShowingNeet.MyNeetModel.type.IncreaseCloseness(ClotheType.clotheCloseness);

		GameModel.instance.CheckAutoUnlockList(ClotheType);
		Linker.Get<AudioPlayerConsole> ().PlayBuySE ();
	}

	/// <summary>
	/// Wearing the item already on the shown character only produces a notice. Otherwise Cloth is
	/// set and temporarySaveClotheType is updated for the selected character. The old key is
	/// removed first because Dictionary.Add throws on a duplicate key.
	/// </summary>
	private void ChangeClothe() {
		if (MainSceneController.ShowingNeet.MyNeetModel.type.Cloth == ClotheType) {
			Linker.Get<DialogController> ().CreateDialog (string.Empty, "もうこの服を着ているよ！", false, Linker.Get<MainSceneController>().transform.parent);
			Debug.Log("同じ服着ているので、着替える必要なし");
			return;
		}
		
		MainSceneController.ShowingNeet.MyNeetModel.type.Cloth = ClotheType;
		
		var dict = Linker.Get<MainSceneController>().temporarySaveClotheType;
		if (dict.ContainsKey(MainSceneController.SelectedCharacter))
		{
			dict.Remove(MainSceneController.SelectedCharacter);
		}
		
		dict.Add(MainSceneController.SelectedCharacter, ClotheType);
		
		Linker.Get<DialogController> ().CreateDialog (string.Empty, "服を着替えました!", false, Linker.Get<MainSceneController>().transform.parent);
	}

	/// <summary>
	/// Returns true when the item is owned, after hiding all three price panels and showing the
	/// change button; false leaves the panels untouched.
	/// </summary>
	private bool ShowChangeClotheButton()
	{
		var status = GameModel.Get<StatusDataRecorder> ();

		if (status.GetHavingItemNum(ClotheType.itemID) > 0)
		{
			onlyAkatsukaPrice.SetActive(false);
			akaAndMatsuPrice.SetActive(false);
			onlyMatsuPrice.SetActive(false);
			changeClothe.SetActive(true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hides the blocker when the player can afford the item in at least one currency it is priced
	/// in, and shows it otherwise. A matsu-only item (akatsuka 0) checks RealMoney and an
	/// akatsuka-only item checks VirtualMoney. Example: akatsuka 200 and matsu 10 with VirtualMoney
	/// 150 and RealMoney 12 hides it through the third branch, since either currency is enough.
	/// </summary>
	private void BlockerONOFF()
	{
		var status = GameModel.Get<StatusDataRecorder> ();

		if (ClotheType.akatsuka == 0 && status.RealMoney >= ClotheType.matsu)
		{
			blocker.SetActive(false);
		}
		else if (ClotheType.matsu == 0 && status.VirtualMoney >= ClotheType.akatsuka)
		{
			blocker.SetActive(false);
		}
		else if (ClotheType.akatsuka != 0 && ClotheType.matsu != 0 && (status.VirtualMoney >= ClotheType.akatsuka || status.RealMoney >= ClotheType.matsu))
		{
			blocker.SetActive(false);
		}
		else
		{
			blocker.SetActive(true);
		}
	}
}
