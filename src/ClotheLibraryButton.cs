/*
 * Shows one clothing entry in a library list: an owned item gets its icon and name, and an unowned
 * one shows only the lock button. OnClickButton then sends a tap to a locked notice or to
 * LibraryPageController's detail window for the stored item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClotheLibraryButton:MonoBehaviour {
	[SerializeField]
	private GameObject clotheLibraryButton;
	[SerializeField]
	private GameObject lockButton;
	[SerializeField]
	private GameObject newIcon;
	[SerializeField]
	private Image clotheIcon;
	[SerializeField]
	private Text clotheName;

	private ItemType clothe;
	private bool setedNewIcon;

	/// <summary>
	/// Ownership is read from StatusDataRecorder, and the icon path is built from TargetName rather
	/// than the selected character; showNew has an effect only for owned items.
	/// </summary>
	public void init(ItemType Clothe, string TargetName, bool showNew) {
		clothe =  Clothe;
		if(GameModel.Get<StatusDataRecorder>().GetHavingItemNum(Clothe.itemID) > 0){

			clotheLibraryButton.SetActive(true);
			clotheIcon.sprite = Resources.Load<Sprite>("Clothes/" + TargetName + "/" + Clothe.iconName);
			clotheName.text = Clothe.nameJP;
			
			if(showNew) {
				newIcon.SetActive(true);
			}
		} else {
			lockButton.SetActive(true);
		}
	}
	
	public void OnClickButton(bool isLockButton) {
		if(isLockButton) {
			ShowLockMessageDialog ();
		}else{
			OpenDetailedWindow ();
		}
	}

	private void ShowLockMessageDialog() {
		Linker.Get<DialogController> ().CreateDialog (string.Empty, "まだ解放\nされていません", false, Linker.Get<MainSceneController>().transform.parent);
	}

	private void OpenDetailedWindow(){
		Linker.Get<LibraryPageController> ().OpenClotheDetailedWindow (clothe);
	}

	private void CheckShowNewIcon()
	{
		var list = GameModel.Get<StatusDataRecorder>().NewItemIDList;

		Debug.LogError("list count " + list.Count);
	}
}
