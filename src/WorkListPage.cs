/*
 * Shows the drink count and two currency balances, raises a close event, and offers a purchase
 * dialog when the doping button is pressed with no drinks left. The dialog opens under this page's
 * parent. Yes opens the shop page and closes the list; either answer closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class WorkListPage : MonoBehaviour {
	
	[SerializeField] private Text drinkCountText;
	[SerializeField] private Transform scrollList;
	[SerializeField] private Text akatsukasatsuText;
	[SerializeField] private Text matsuText;
	private Subject<Unit> onCloseWorkList = null;
	private DialogUI BuyDopingDialog;

	public Transform ScrollList{
		get{
			return this.scrollList;
		}
	}

	void Start () {
		// The drink count is read only here at Start.
		this.drinkCountText.text = GameModel.Get<StatusDataRecorder>().DrinkCount.ToString();
		this.UpdateAkatsukaAndMatsu();
	}

	public IObservable<Unit> OnClose(){
		return this.onCloseWorkList ?? (this.onCloseWorkList = new Subject<Unit>());
	}

	public void CloseList(){
		Linker.Get<AudioPlayerConsole>().PlayCloseSE();
		if(this.onCloseWorkList != null){
			this.onCloseWorkList.OnNext(Unit.Default);
		}
	}

	/// <summary>
	/// Public so callers can refresh the balances after a change.
	/// </summary>
	public void UpdateAkatsukaAndMatsu(){
		this.akatsukasatsuText.text = GameModel.Get<StatusDataRecorder>().VirtualMoney.ToString();
		this.matsuText.text = GameModel.Get<StatusDataRecorder>().RealMoney.ToString();
	}

	public void OnClickDropingButton(){
		// With a positive drink count the button does nothing here.
		if(GameModel.Get<StatusDataRecorder>().DrinkCount <= 0){
			this.BuyDopingDialog = Linker.Get<DialogController>().CreateDialog("ドーピングがないよ!" , "ドーピングを購入しますか？" , true ,this.gameObject.transform.parent).GetComponent<DialogUI>();
			this.BuyDopingDialog.MyDialogModel.OnClickedDialogButton()
				.Subscribe( yes => {
					if(yes){
						Linker.Get<MainSceneController>().CreateShopPage();
						CloseList();
					}
					// Closes the dialog after either answer; the subscription ends with the
					// dialog's GameObject.
					this.BuyDopingDialog.OnClickCloseDialog(false);
				})
					.AddTo(this.BuyDopingDialog.gameObject);
		}
	}
}
