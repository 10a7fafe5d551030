/*
 * Drives a library screen with three panels: a main panel of character icons, a clothing list for
 * one character, and a detail window showing that character in a chosen outfit. Picking an icon
 * fills the list with one button per clothing item and stores the character in selectedNeetType.
 * Picking an item stores that item on the character and calls OnTappedNeet, which re-rolls the
 * pose and loads a matching sprite from Resources, a downloaded asset bundle or a fallback list.
 * Spawned buttons are tracked so the list can be emptied when it or the page closes, and OnClose
 * tells subscribers the page is done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class LibraryPageController : MonoBehaviour {

	/// <summary>
	/// Badge objects, one per character; SetUp strips the "_hanamaru" suffix from each object's
	/// name to find the character to check.
	/// </summary>
	[SerializeField]
	private List<GameObject> hanamarus;

	[SerializeField]
	private GameObject clotheLibraryButtonPrefab;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private GameObject clotheList;

	[SerializeField]
	private GameObject clotheDetail;

	[SerializeField]
	private Transform listContent;

	[SerializeField]
	private Text completedRate;

	[SerializeField]
	private Text clotheListNeetName;
	[SerializeField]
	private Text clotheDetailNeetName;

	[SerializeField]
	private Image inDetailWindowNeet;

	/// <summary>
	/// Fallback sprites for the detail window; UseDefalutImages picks the first one whose name
	/// contains the lower-cased character name.
	/// </summary>
	[SerializeField]
	private List<Sprite> defalutSpecialClotheImage;

	/// <summary>
	/// Character asset bundle, loaded only at Level 5 or above and kept across taps; ChangePose
	/// reloads it when the selected character's name differs from the bundle's.
	/// </summary>
	private AssetBundle nowAssetBundle;
	private Subject<Unit> onClose;
	/// <summary>
	/// Buttons created by ShowClotheButtons, kept so ClearShowingClotheButtons can destroy them.
	/// </summary>
	private List<GameObject> showingClotheLibraryButtons = new List<GameObject> ();

	/// <summary>
	/// Maps the display names passed to OnClickNeetIcon to the names that GetNeet and the list
	/// buttons take; a display name not in this table makes the indexer throw KeyNotFoundException.
	/// </summary>
	Dictionary<string, string> neetNames = new Dictionary<string, string> {
		{"おそ松", "Osomatsu"},
		{"カラ松", "Karamatsu"},
		{"チョロ松", "Choromatsu"},
		{"一松", "Ichimatsu"},
		{"十四松", "Juushimatsu"},
		{"トド松", "Todomatsu"}
	};

	/// <summary>
	/// Set only by ShowClotheButtons; OpenClotheDetailedWindow and ChangePose dereference it, so a
	/// character must be picked before an item.
	/// </summary>
	private NeetType selectedNeetType = null;
	private string SelectedNeetName = string.Empty;

	public IObservable<Unit> OnClose ()
	{
		// Created lazily; OnClickClose emits only if something has asked for this observable
		// first.
		return onClose ?? (onClose = new Subject<Unit> ());
	}

	#region Unity Lifecycle

	void Start ()
	{
		SetUp ();
	}

	#endregion

	#region private methods

	private void SetUp ()
	{
		this.completedRate.text = GameModel.Get<StatusDataRecorder> ().GetHavingRateAll ().ToString ();

		foreach (GameObject hana in hanamarus) {
			// E.g. an object named "X_hanamaru" gives "X". Badges are only switched on here, never
			// off, so a badge left inactive in the scene stays hidden until its rate reaches 100.
			var name = hana.name.Replace ("_hanamaru", string.Empty);
			var neet = GameModel.Get<StatusDataRecorder> ().GetNeet (name);
			if (neet.GetHavingRate () == 100) {
				hana.SetActive (true);
			}
		}
	}

	#endregion

	public void OnClickClose ()
	{
		Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
		ClearShowingClotheButtons ();

		if (this.onClose != null)
			this.onClose.OnNext (Unit.Default);

	}

	public void OnClickNeetIcon (string showName = "おそ松")
	{
		this.main.SetActive (false);
		this.clotheList.SetActive (true);

		Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();
		this.clotheListNeetName.text = showName;
		this.SelectedNeetName = showName;
		// Appends buttons to listContent; OnClickCloseClothesList clears them, so each opening
		// starts from an empty list.
		ShowClotheButtons (showName);
	}

	public void OnClickCloseClothesList ()
	{
		Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
		main.SetActive (true);
		clotheList.SetActive (false);
		ClearShowingClotheButtons ();
	}

	public void OpenClotheDetailedWindow (ItemType Clothe)
	{
		this.clotheDetail.SetActive (true);
		this.clotheList.SetActive (false);

		this.clotheDetailNeetName.text = this.SelectedNeetName;
		// Sets the clothing on selectedNeetType, which ChangePose reads when it rolls the pose.
		this.selectedNeetType.Cloth = Clothe;

		Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();
		// Passes true because the button sound has just played, so the tap sound is skipped.
		OnTappedNeet (true);
	}


	public void OnTappedNeet (bool dontPlaySE = false)
	{
		if (!dontPlaySE) {
			Linker.Get<AudioPlayerConsole> ().PlayTapNeetSE ();
		}

		// The tap sound still plays when no character is selected; only the pose change is
		// skipped.
		if (this.selectedNeetType == null) {
			Debug.LogWarning ("画面上に表示しているキャラはない");
			return;
		}

		ChangePose ();
	}

	public void OnClickCloseDetailedWindow ()
	{
		this.clotheDetail.SetActive (false);
		this.clotheList.SetActive (true);

		Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
	}

	private void ShowClotheButtons (string NeetName)
	{
		var neet = GameModel.Get<StatusDataRecorder> ().GetNeet (this.neetNames [NeetName]);
		this.selectedNeetType = neet;
		var typeList = neet.GetClothList (false);

		foreach (ItemType type in typeList) {
			var clone = Linker.Get<CloneObjectCreater> ().Create (clotheLibraryButtonPrefab, listContent);
			var newItem = clone.GetComponent<ClotheLibraryButton> ();
			// CheckIsNewItem consumes the matching new-item ID, so an item is flagged new only the
			// first time a list containing it is built.
			newItem.init (type, this.neetNames [NeetName], CheckIsNewItem (type));
			this.showingClotheLibraryButtons.Add (newItem.gameObject);
		}
	}

	private void ClearShowingClotheButtons ()
	{
		foreach (GameObject go in this.showingClotheLibraryButtons) {
			// Destroy takes effect at the end of the frame, while the tracking list is cleared at
			// once, so a rebuild right after does not track the old objects.
			Destroy (go);
		}
		this.showingClotheLibraryButtons.Clear ();
	}

	private void ChangePose ()
	{
		// Below Level 5 no bundle is loaded here, so files outside the _c01 branch end at the
		// null-bundle warning unless a bundle was loaded earlier.
		if (GameModel.Get<StatusDataRecorder> ().Level >= 5) {
			if (this.nowAssetBundle == null) {
				this.nowAssetBundle = Linker.Get<Download> ().GetAssetBundle (this.selectedNeetType.Name.ToLower ());
			} else if (this.nowAssetBundle.name != this.selectedNeetType.Name) {
				this.nowAssetBundle = null;
				this.nowAssetBundle = Linker.Get<Download> ().GetAssetBundle (this.selectedNeetType.Name.ToLower ());
			}
		}

		// FileName is read only after LotPoseFace, so the sprite chosen below follows the pose and
		// face it sets.
		selectedNeetType.LotPoseFace ();

		Debug.Log ("Pose:" + selectedNeetType.Pose.nameJP + ", FileName:" + selectedNeetType.FileName);

		// Files whose name contains "_c01" past the first character come from Resources under
		// Neets/<Name>/; all other files need the bundle.
		if (selectedNeetType.FileName.IndexOf ("_c01") >= 1) {
			this.inDetailWindowNeet.sprite = Resources.Load<Sprite> ("Neets/" + this.selectedNeetType.Name + "/" + this.selectedNeetType.FileName);
		} else {
			// Returning here skips SetNativeSize, leaving the previous sprite and size in place.
			if (this.nowAssetBundle == null) {
				Debug.LogWarning ("キャラのアセットバンドルはnull");
				return;
			}

			Debug.LogError ("name is " + selectedNeetType.FileName);

			// Names containing "_c08", names without "_f" and the listed names show a fallback
			// sprite instead of a bundle asset; each of these branches returns before
			// SetNativeSize, which UseDefalutImages calls itself.
			if (selectedNeetType.FileName.IndexOf ("_c08") != -1) {
				UseDefalutImages ();
				return;
			} else if (selectedNeetType.FileName.IndexOf ("_f") == -1) {
				UseDefalutImages ();
				return;
			} else if (selectedNeetType.FileName == "choromatsu_p05_c07_f01" || selectedNeetType.FileName == "choromatsu_p05_c07_f02" || selectedNeetType.FileName == "choromatsu_p05_c07_f03" || selectedNeetType.FileName == "choromatsu_p05_c07_f04" || selectedNeetType.FileName == "choromatsu_p05_c07_f05") {
				UseDefalutImages ();
				return;
			} else if (selectedNeetType.FileName == "osomatsu_p08_c06_f08") {
				UseDefalutImages ();
				return;
			} else if (selectedNeetType.FileName == "karamatsu_p05_c07_f01" || selectedNeetType.FileName == "karamatsu_p05_c07_f03" || selectedNeetType.FileName == "karamatsu_p05_c07_f04") {
				UseDefalutImages ();
				return;
			} else if (selectedNeetType.FileName == "todomatsu_p05_c07_f01" || selectedNeetType.FileName == "todomatsu_p05_c07_f02" || selectedNeetType.FileName == "todomatsu_p05_c07_f03" || selectedNeetType.FileName == "todomatsu_p05_c07_f04" || selectedNeetType.FileName == "todomatsu_p05_c07_f05") {
				UseDefalutImages ();
				return;
			} else {
				var sprite = this.nowAssetBundle.LoadAsset<Sprite> (selectedNeetType.FileName);
				// A name that is absent from the bundle also falls back.
				if (sprite != null) {
					this.inDetailWindowNeet.sprite = this.nowAssetBundle.LoadAsset<Sprite> (selectedNeetType.FileName);
				} else {
					UseDefalutImages ();
				}
			}
		}
		inDetailWindowNeet.SetNativeSize ();
	}

	private void UseDefalutImages ()
	{
		// E.g. a Name of "Karamatsu" matches sprites whose names contain "karamatsu"; if none
		// match, the current sprite is left as it is.
		string name = selectedNeetType.Name.ToLower ();
		foreach (Sprite image in defalutSpecialClotheImage) {
			if (image.name.IndexOf (name) != -1) {
				this.inDetailWindowNeet.sprite = image;
				inDetailWindowNeet.SetNativeSize ();
				break;
			}
		}
	}

	/// <summary>
	/// dupulicateCheck
	/// </summary>
	/// <returns><c>true</c>, if is new item was checked, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	private bool CheckIsNewItem (ItemType type)
	{
		// An item counts as new if its own ID, or failing that any ID in its poseList, is in
		// NewItemIDList; only the first match is removed, so each stored ID flags one check at
		// most. An empty list means nothing is new.
		List<int> list = GameModel.Get<StatusDataRecorder> ().NewItemIDList;
		if (list.Count == 0) {
			return false;//検査項目が0ならpass
		}
		foreach (int newItemId in list) {
			if (type.itemID == newItemId) {
				//ここは服自体の重複チェックが必要
				GameModel.Get<StatusDataRecorder> ().NewItemIDList.Remove (newItemId);
				// Returning straight after the removal keeps the loop from continuing over the
				// changed list.
				return true;
			}
		}

		//ここは服ぬりかべとか、pose自体の重複チェックが必要
		List<int> refleshedList = GameModel.Get<StatusDataRecorder> ().NewItemIDList;
		foreach (int newItemId in refleshedList) {
			foreach (int poseId in type.poseList) {
				if (newItemId == poseId) {
					GameModel.Get<StatusDataRecorder> ().NewItemIDList.Remove (newItemId);
					return true;
				}
			}
		}
		return false;
	}
}
