/*
 * Acts as the scene-wide hub for game data: Load parses the bundled JSON assets into tables of
 * rank thresholds, face lot rates, purchase IDs, comments, items, tips, NeetType and WorkType
 * lists, then has every IRecorder component beneath it restore its state. Save writes each
 * recorder's data into storage under its save key, and runs on quit and on pause. Currency and exp
 * changes go through the StatusDataRecorder found by Get, then refresh the main scene's status UI
 * through Linker.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ゲーム全体が持つべき情報を管理するコンポーネント
/// </summary>

public class GameModel : MonoBehaviour {
	/// <summary>
	/// Parsed by Load: neetJson and workJson become the type lists, common_json the tables in
	/// LoadImpl, tips_json the tips, and level_json is parsed again on each levelJson read.
	/// </summary>
	[SerializeField] TextAsset neetJson;
	[SerializeField] TextAsset workJson;
	[SerializeField] TextAsset common_json;
	[SerializeField] TextAsset level_json;
	[SerializeField] TextAsset tips_json;
	public DataStorage storage;
	protected static GameModel _instance;
	protected List<int> _rankThresholdList = new List<int>();
	protected List<float> _lotFaceRateList = new List<float>();
	protected List<float> _lotFaceRateRareList = new List<float>();
	protected List<string> _purchaseIDList = new List<string>();
	protected Dictionary<string, string> _rankUpCommentTable = new Dictionary<string, string>();
	protected MultiMap<string, string> _normalCommentTable = new MultiMap<string, string>();
	protected List<ItemType> _itemList = new List<ItemType>();
	protected IList faceLotTable;


	private List<NeetType> allNeetTypes = new List<NeetType>();

	public List<NeetType> AllNeetTypes {
		get {
			return allNeetTypes;
		}
	}

	private List<WorkType> allWorkTypes = new List<WorkType>();
	public List<WorkType> AllWorkTypes {
		get {
			return allWorkTypes;
		}
	}
	private List<string> tipsMessages = new List<string>();
	/// <summary>
	/// Reads _instance without the lazy lookup, so it throws until the instance property has been
	/// used once, as Load does.
	/// </summary>
	public static List<ItemType> itemList {
		get {
			return _instance._itemList;
		}
	}

	public static List<string> TipsMessages {
		get { return _instance.tipsMessages; }
	}

    /// <summary>
    /// Found with FindObjectOfType on first use and cached; stays null when no GameModel exists in
    /// the scene, which Save checks.
    /// </summary>
    public static GameModel instance {
        get {
			if (_instance == null) {
                _instance = FindObjectOfType<GameModel>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Gets the recorder typeof the arbitrary<T>.
	/// </summary>
	/// <returns>Arbitrary.</returns>
	public static T Get<T>() where T : Component {
		// Matches the exact runtime type, not subclasses; First throws when no recorder of type T
		// is under this object.
		return instance.FindRecorders ().First (m => m.GetType () == typeof(T)) as T;
	}

	/// <summary>
	/// Returns without writing when storage has not loaded, so nothing is written before Load has
	/// run.
	/// </summary>
	public static void Save(){
		if (instance == null) {
			Debug.Log ("game model is null");
			return;
		}
		if (!instance.storage.isLoaded) {
			Debug.Log("save failed");
			return;
		}

        foreach (var recorder in instance.FindRecorders())
        {
            // Each recorder's OnSave result is stored under its own save key, the same key Load
            // looks up later.
            instance.storage.data.Add(recorder.GetSaveKey(), recorder.OnSave());
        }

		instance.storage.SaveData ();
	}

	private void LoadImpl(){
		// MiniJSON returns boxed objects, so numeric entries below are converted with
		// System.Convert rather than cast.
		IDictionary dict = Json.Deserialize( common_json.text ) as IDictionary;

		IList rankThresholdList = dict["rank_threshold_list"] as IList;
		foreach( object rankThreshold in rankThresholdList ){
			_instance._rankThresholdList.Add(System.Convert.ToInt32( rankThreshold ));
		}

		IList lotFaceRateList = dict["lot_face_rate_list"] as IList;
		_instance._lotFaceRateList.Clear();
		foreach( object lotFaceRate in lotFaceRateList ){
			_instance._lotFaceRateList.Add(System.Convert.ToSingle( lotFaceRate ));
		}

		IList lotFaceRateRareList = dict["lot_face_rate_rare_list"] as IList;
		_instance._lotFaceRateRareList.Clear();
		foreach( object lotFaceRateRare in lotFaceRateRareList ){
			_instance._lotFaceRateRareList.Add(System.Convert.ToSingle( lotFaceRateRare ));
		}

		_instance._purchaseIDList.Clear();
		IList googleSKUList = dict["google_SKU_list"] as IList;
		foreach( object sku in googleSKUList ){
			_instance._purchaseIDList.Add(sku.ToString());
		}

		IList rankUpComments = dict["rank_up_comment"] as IList;
		_instance._rankUpCommentTable.Clear();
		foreach( IDictionary rankUpComment in rankUpComments ){
			string rank = rankUpComment["neet_rank"].ToString();
			string comment = rankUpComment["commentJP"].ToString();
			// Indexer assignment, so when two entries share a neet_rank the later comment replaces
			// the earlier.
			_instance._rankUpCommentTable[rank] = comment;
		}

		IList normalComments = dict["normal_comment"] as IList;
		_instance._normalCommentTable.Clear();
		foreach( IDictionary normalComment in normalComments ){
			string rank = normalComment["neet_rank"].ToString();
			string comment = normalComment["commentJP"].ToString();
			_instance._normalCommentTable.Add(rank, comment);
		}

		_instance.faceLotTable = dict ["face_lot_table"] as IList;

		IList itemTable = (IList)dict["item_table"];
		// Each item_table row becomes one ItemType, in file order.
		itemList.Clear ();
		foreach (IDictionary item in itemTable) {
			itemList.Add (new ItemType (item));
		}
	}

	public static IDictionary levelJson {
		get {
			return Json.Deserialize (_instance.level_json.text) as IDictionary;
		}
	}

    /// <summary>
    /// ロード.
    /// </summary>
    public static void Load() {
		// Order matters: JSON tables first, then stored data, then each recorder restores from its
		// saved entry or, when its key is absent, starts from OnInitialize.
		instance.LoadTypesJson ();
		instance.storage.LoadData();
		foreach(var recorder in instance.FindRecorders()) {
			string key = recorder.GetSaveKey();
			if(instance.storage.data.Contains(key)) {
               recorder.OnLoad(instance.storage.data[key]);
			}else{
                recorder.OnInitialize();
            }
		}
	}

	/// <summary>
	/// Lazily yields every IRecorder on this GameObject and its children, so each call walks the
	/// hierarchy again.
	/// </summary>
	public IEnumerable<IRecorder> FindRecorders(){
        foreach (IRecorder recoder in GetComponentsInChildren(typeof(IRecorder)))
        {
            yield return recoder;
        }
	}

	public static List<int> rankThresholdList {
		get {
			return instance._rankThresholdList;
		}
	}

	public static List<float> lotFaceRateList {
		get {
			if (instance._lotFaceRateList == null) {
				Debug.LogError("lotFaceRateList == null");
			}
			return instance._lotFaceRateList;
		}
	}
	public static List<float> lotFaceRateRareList {
		get {
			if (instance._lotFaceRateRareList == null) {
				Debug.LogError("lotFaceRateRareList == null");
			}
			return instance._lotFaceRateRareList;
		}
	}

	public static List<string> purchaseIDList {
		get {
			return instance._purchaseIDList;
		}
	}

	public static Dictionary<string, string> rankUpCommentTable {
		get {
			return instance._rankUpCommentTable;
		}
	}

	public static MultiMap<string, string> normalCommentTable {
		get {
			return instance._normalCommentTable;
		}
	}

	/// <summary>
	/// Logs but still returns null when LoadImpl has not run or face_lot_table was missing.
	/// </summary>
	public static IList GetFaceLotTable() {
		if (instance.faceLotTable == null) {
			Debug.LogError("faceLotTable == null");
		}
		return instance.faceLotTable;
	}

	public static void Drop(){
		instance.storage.Drop ();
	}

	private void LoadTypesJson(){
		// Stops before any parsing when a checked asset has no text, leaving every table empty.
		if (neetJson.text == null || workJson.text == null || common_json.text == null || level_json.text == null) {
			Debug.LogError ("json is null");
			return;
		}

		LoadImpl ();
		LoadTipsJson ();
		IList list = Json.Deserialize (neetJson.text) as IList;

		foreach (IDictionary json in list) {
			allNeetTypes.Add (new NeetType (json));
		}
		IList works = Json.Deserialize (workJson.text) as IList;
		foreach (IDictionary json in works) {
			allWorkTypes.Add (new WorkType (json));
		}
	}

	private void LoadTipsJson() {
		IList tips = Json.Deserialize (tips_json.text) as IList;
		foreach (var tip in tips) {
			var dict = tip as IDictionary;
			tipsMessages.Add(System.Convert.ToString(dict["tips_message"]));
		}
	}

	private void OnApplicationQuit() {
		// Storage data is emptied first so Save rebuilds it only from the recorders' current
		// state.
		instance.storage.data.Clear();
		Save ();
	}

	void OnApplicationPause (bool pause) {
		if (pause) {
			Debug.Log("ポーズセーブ");
			instance.storage.data.Clear();
			Save();
		}
	}

    
    /// <summary>
    /// Walks every item not yet held and decides from its key whether it unlocks now; an unlocked
    /// item is granted one unit, added to the returned list, and the items in its unlockItemIDList
    /// are granted the same way.
    /// </summary>
    private List<ItemType> CheckUnlockImpl(){
        List<ItemType> getItemList = new List<ItemType>();
        StatusDataRecorder recorder = Get<StatusDataRecorder>() ;
        foreach (var unlockItem in itemList) {
			// Items already held are skipped before their key is examined.
			if (recorder.GetHavingItemNum (unlockItem.itemID) > 0) {
				continue;
			}

			bool unlocked = false;
			// The ten-thousands part of the key picks the condition and the remainder holds its
			// threshold: 0 unlocks at once, 10005 needs the item's neet at rank 5 or more, 20003
			// needs closeness of at least 3, and 3 to 6 leave it locked.
			switch (unlockItem.key / 10000) {
				case 0:
				{
                    unlocked = true;
				}
					break;
				case 1: 
				{
					int unlockRank = unlockItem.key % 10000;
					NeetType neet = itemID2Neet( unlockItem.itemID );
					unlocked = unlockRank <= neet.Rank;
				}
					break;
				case 2:
				{
 					int unlockCloseness = unlockItem.key % 10000 ;
					NeetType neet = itemID2Neet( unlockItem.itemID );
					double neetClose = neet.Closeness;
					unlocked = unlockCloseness <= neetClose;
				}
					break;
				case 3:
			
					break;
				case 4:

					break;
				case 5:

					break;
				case 6:

					break;
				default:
				Debug.LogWarning( " unknown key value! key:" + unlockItem.key );
					break;
			}

			if( unlocked ){
				recorder.AddItem( unlockItem.itemID, 1 );
				getItemList.Add( unlockItem );

				List<int> unlockItemIDList = unlockItem.unlockItemIDList;
				if( unlockItemIDList == null ){
					continue;
				}
				// Each chained ID is looked up in itemList; First throws when none matches, and
				// the catch logs it and moves on to the next ID.
				foreach( int unlockItemID in unlockItemIDList ){
					ItemType unlockItemIDRef;
					try {
						unlockItemIDRef = itemList.First( elem => elem.itemID == unlockItemID );
						recorder.AddItem( unlockItemIDRef.itemID, 1 );
						getItemList.Add( unlockItemIDRef );
					} catch {
                        Debug.LogError("Error! unlockItemID not found. unlockItemID:0x" + unlockItemID.ToString("x5"));
					}
				}
			}
		}

        return getItemList;
	}

	public void CheckAutoUnlockList( ItemType item ){
		List<int> unlockItemIDList = item.unlockItemIDList;
		if( unlockItemIDList == null ){
			return;
		}

		foreach( int unlockItemIDValue in unlockItemIDList ){
			string id = unlockItemIDValue.ToString();

			int unlockItemID = System.Convert.ToInt32(id, 16);
			Get<StatusDataRecorder>().AddItem( unlockItemID, 1 );
		}
	}
    
	private NeetType itemID2Neet( int itemID ){
		// The mask keeps bits 8 to 15 to choose the kind: itemID 0x0203 gives 0x200, Karamatsu;
		// any other value falls back to Kind.Other with a warning, and the neet is then fetched by
		// the kind's name.
		int neetID = itemID & 0xff00;
		NeetType.Kind kind = NeetType.Kind.Other;
		switch( neetID ){
			case 0x100:
				kind = NeetType.Kind.Osomatsu;
				break;
			case 0x200:
				kind = NeetType.Kind.Karamatsu;
				break;
			case 0x400:
				kind = NeetType.Kind.Choromatsu;
				break;
			case 0x0800:
				kind = NeetType.Kind.Ichimatsu;
				break;
			case 0x1000:
				kind = NeetType.Kind.Juushimatsu;
				break;
			case 0x2000:
				kind = NeetType.Kind.Todomatsu;
				break;
			default:
			    Debug.LogWarning(" unknown charID! neetID:" + neetID );
				break;
		}

		return Get<StatusDataRecorder>().GetNeet(kind.ToString());
	}

	public static List<ItemType> CheckUnlock(){
		return instance.CheckUnlockImpl();
	}

	/// <summary>
	/// 通貨を増やす
	/// </summary>
	/// <param name="baseMoney">Base money.</param>
	public void AddVirtualMoney(int baseMoney) {
 		// The multiplier is one-shot: it scales this gain, then resets to 1. Base 100 with
 		// multiplier 1.5 adds 150; the cast truncates, so 3 × 0.5 adds 1.
 		float moneyMultipe = baseMoney * Get<StatusDataRecorder>().AddMoneyMultipe ;
		Get<StatusDataRecorder>().AddMoneyMultipe = 1;
		Get<StatusDataRecorder>().VirtualMoney += (int)moneyMultipe;
		Linker.Get<MainSceneController> ().UpdateStatusUI ((int)moneyMultipe, false);
	}

	public void AddVirtualMoneyFromBrothers(int reward) {
		// Adds the reward unscaled and leaves AddMoneyMultipe untouched.
		Get<StatusDataRecorder>().VirtualMoney += reward;
		Linker.Get<MainSceneController> ().UpdateStatusUI (reward, false);
	}

	/// <summary>
	/// 通貨を消費する
	/// </summary>
	/// <param name="useMoney">Use money.</param>
	public void UseVirtualMoney(int useMoney) {
		Get<StatusDataRecorder>().VirtualMoney -= useMoney;
		// The balance floors at 0: 30 minus 50 leaves 0.
		if (Get<StatusDataRecorder>().VirtualMoney < 0) {
			Get<StatusDataRecorder>().VirtualMoney = 0;
		}
		Linker.Get<MainSceneController> ().UpdateStatusUI (-useMoney, false);
	}

	/// <summary>
	/// お松を増やす
	/// </summary>
	/// <param name="baseMatsu">Base matsu.</param>
	public void AddMatsu(int baseMatsu) {
		Get<StatusDataRecorder>().RealMoney += baseMatsu;
		Linker.Get<MainSceneController> ().UpdateStatusUI (baseMatsu, true);
	}

	/// <summary>
	/// お松を消費する
	/// </summary>
	/// <param name="useMatsu">Use matsu.</param>
	public void UseMatsu(int useMatsu) {
		Get<StatusDataRecorder>().RealMoney -= useMatsu;
		if (Get<StatusDataRecorder>().RealMoney < 0) {
			Get<StatusDataRecorder>().RealMoney = 0;
		}
		Linker.Get<MainSceneController> ().UpdateStatusUI (-useMatsu, true);
	}

	//経験値
	/// <summary>
	/// 経験値の増減
	/// </summary>
	/// <param name="baseExp">Base exp.</param>
	public void AddExp(int baseExp) {
		// Uses the one-shot exp multiplier, then resets it; LevelModel only stores the exp, and
		// the level rises when the exp bar is next shown.
		float expMultipe = baseExp * Get<StatusDataRecorder>().AddExpMultipe;
		Get<StatusDataRecorder>().AddExpMultipe = 1;
		Linker.Get<LevelModel> ().LevelUp (Get<StatusDataRecorder>().Level, (int)expMultipe);
		Linker.Get<MainSceneController> ().UpdateStatusUI (false, false);
	}
}
