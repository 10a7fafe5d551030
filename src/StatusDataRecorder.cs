/*
 * Holds the player's saved status: level, experience, two currencies, multipliers, sound settings,
 * drink count, the running work and its start time, owned items, and per-character NeetType data.
 * It converts all of this to and from a Hashtable. Items live in parallel lists, where
 * itemIDList[i] and itemNumList[i] describe one item, and newItemIDList records IDs the first time
 * they are added. OnInitialize sets fresh-game defaults and takes the character list from
 * GameModel, while OnLoad fills fields from saved data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class StatusDataRecorder : MonoBehaviour, IRecorder {

    private int level;
    private float addExpMultiple;
    private float addMoneyMultipe;
    private int totalExp;
    private int cacheExp;
    private int virtualMoney;
    private int realMoney;
    private int drinkCount;
    private int reviewFlag;

    private WorkType runningWork;
    private DateTime startWorkTiming;
    /// <summary>
    /// Parallel to itemNumList: an ID's index here is the index of its count there. AddItem appends
    /// to both lists together to keep them aligned.
    /// </summary>
    List<int> itemIDList = new List<int>();
    List<int> itemNumList = new List<int>();
    /// <summary>
    /// An ID is appended here only on its first AddItem. Nothing in this class removes entries.
    /// </summary>
    List<int> newItemIDList = new List<int>();

    private string selectedNeetName;
    private bool bgmOff;
    private bool seOff;

    private List<NeetType> neets = new List<NeetType>();

    public int Level { get => level; set => level = value; }
    public int TotalExp { get => totalExp; set => totalExp = value; }
    public int CacheExp { get => cacheExp; set => cacheExp = value; }

    public float AddExpMultipe { get => addExpMultiple; set => addExpMultiple = value; }
    public float AddMoneyMultipe { get => addMoneyMultipe; set => addMoneyMultipe = value; }
    public int VirtualMoney { get => virtualMoney; set => virtualMoney = value; }
    public int RealMoney { get => realMoney; set => realMoney = value; }
    public string SelectedNeetName { get => selectedNeetName; set => selectedNeetName = value; }
    public int DrinkCount { get => drinkCount; set => drinkCount = value; }
    public int ReviewFlag { get => reviewFlag; set => reviewFlag = value; }
    public WorkType RuningWork { get => runningWork; set => runningWork = value; }
    public DateTime StartWorkTiming { get => startWorkTiming; set => startWorkTiming = value; }
    public List<int> ItemIDList {
        get{
            return itemIDList;
        }
    }

    public List<int> NewItemIDList {
        get{
            return newItemIDList;
        }
    }


    /// <summary>
    /// Returns 0 for an item never added. An item consumed down to zero also returns 0, but keeps
    /// its entry.
    /// </summary>
    public int GetHavingItemNum(int itemID){
        int idx = itemIDList.IndexOf(itemID);
        if(idx >= 0){
            return itemNumList[idx];
        }else{
            return 0;
        }
    }

    /// <summary>
    /// Example: adding ID 7 with 3 and then with 2 leaves one entry with count 5, and 7 appears
    /// once in newItemIDList.
    /// </summary>
    public void AddItem(int itemID,int itemNum){

        int idx = itemIDList.IndexOf(itemID);
        if(idx >= 0){
            int num = itemNumList[idx];
            num += itemNum;
            itemNumList[idx] = num;
        }else{
            itemIDList.Add(itemID);
            itemNumList.Add(itemNum);
            newItemIDList.Add(itemID);
        }


    }

    /// <summary>
    /// Fails without any change if the ID is unknown or the count would drop below zero. For
    /// example, holding 2 and consuming 3 returns false and keeps 2.
    /// </summary>
    public bool ConsumeItem(int itemID,int itemNum){
        int idx = itemIDList.IndexOf(itemID);
        if(idx >= 0){
            int num = itemNumList[idx];
            num -= itemNum;
            if(num >= 0){
                itemNumList[idx] = num;
                return true;
            }
        }

        return false;
    }

    public bool BGMOff { get => bgmOff; set => bgmOff = value; }
    public bool SEOff { get => seOff; set => seOff = value; }

    /// <summary>
    /// A linear search by Name where the first match wins. No match logs a warning and returns
    /// null.
    /// </summary>
    public NeetType GetNeet(string name) {

        NeetType result = null;
		foreach(NeetType type in neets) {
			if(type.Name == name) {
				result = type;
				break;
			}
		}
        if(result == null) {
            Debug.LogWarning("neet is null " + name);
            return null;
        }
        return result;
    }

    /// <summary>
    /// Sums each character's having rate, divides by a fixed 6 and rounds to the nearest int. For
    /// example, rates summing to 250 give 41.67, which rounds to 42.
    /// </summary>
    public int GetHavingRateAll() {
        float sum =0.0f;
        foreach( NeetType neet in this.neets ) {
           sum += neet.GetHavingRate();
        }
        return (int)Math.Round(sum/6.0f);
    }

    public void OnInitialize() {
        this.level = 1; 
        this.totalExp = 0; 
        this.cacheExp = 0; 
        this.virtualMoney = 0; 
        this.realMoney = 0;
        this.drinkCount = 0;
        reviewFlag = 0;
        // This is the literal text "null", not a null reference.
        this.selectedNeetName = "null"; 
        this.addExpMultiple = 1.0f; 
        this.addMoneyMultipe = 1.0f;
        this.bgmOff = false;
        this.seOff = false;

        neets = GameModel.instance.AllNeetTypes;

        runningWork= null;
        // MinValue pairs with a null runningWork when no work is running.
        this.startWorkTiming = DateTime.MinValue;
    }

    public string GetSaveKey() {
    	return "status";
    }
    public object OnSave() {
    	var outdata = new Hashtable();
    	outdata.Add("level",level);
        outdata.Add("total_exp",totalExp);
        outdata.Add("cache_exp",cacheExp);
    	outdata.Add("virtual_money",virtualMoney);
        outdata.Add("real_money",realMoney);
    	outdata.Add("selected_neet_name",selectedNeetName);
    	outdata.Add("add_exp_multiple",addExpMultiple);
    	outdata.Add("add_money_multiple",addMoneyMultipe);
        outdata.Add("bgm_off", bgmOff);
        outdata.Add("se_off", seOff);
        outdata.Add("neets", SaveNeets());
        outdata.Add("start_work_timing",DateTimeSerializer.Serialize(this.startWorkTiming));


        // A null value is written under the key rather than leaving the key out. OnLoad skips it
        // and leaves runningWork unchanged.
        if(runningWork != null) {
            outdata.Add("running_work",runningWork.GetMeta());
        }else {
            outdata.Add("running_work",null);
        }

        // The live list objects go into the table, not copies.
        outdata.Add("itemIDList",itemIDList);
        outdata.Add("itemNumList",itemNumList);
        outdata.Add("newItemIDList",newItemIDList);

        outdata.Add("drinkCount",drinkCount);
        outdata.Add("reviewFlag",reviewFlag);
        return outdata;
    }
    public void OnLoad(object source) {
        IDictionary data = source as IDictionary;
        // Convert accepts any convertible numeric type, so values that come back as long or double
        // still load.
        level = Convert.ToInt32(data["level"]);
        virtualMoney = Convert.ToInt32(data["virtual_money"]);
        realMoney = Convert.ToInt32(data["real_money"]);
        selectedNeetName = Convert.ToString(data["selected_neet_name"]);
        addExpMultiple = Convert.ToSingle(data["add_exp_multiple"]);
        addMoneyMultipe = Convert.ToSingle(data["add_money_multiple"]);
        bgmOff = Convert.ToBoolean(data["bgm_off"]);
        seOff = Convert.ToBoolean(data["se_off"]);
        totalExp = Convert.ToInt32(data["total_exp"]);
        cacheExp = Convert.ToInt32(data["cache_exp"]);
        drinkCount = Convert.ToInt32(data["drinkCount"]);
        reviewFlag = Convert.ToInt32(data["reviewFlag"]);

        // LoadNeets appends to neets and expects a List<object> with one entry per character.
        LoadNeets(data["neets"]);

        if(data["running_work"] != null) {
            runningWork = new WorkType(data["running_work"]);
        }

        startWorkTiming = DateTimeSerializer.Deserialize( data["start_work_timing"] );


        // Saved entries are appended to the existing lists. A missing key leaves a list unchanged.
        var tmp = data["itemIDList"];
        if(tmp != null) {
            var list = tmp as IList;
            foreach(var item in list) {
                itemIDList.Add(Convert.ToInt32(item));
            }
        }

        tmp = data["itemNumList"];
        if(tmp != null) {
            var list = tmp as IList;
            foreach(var item in list) {

                itemNumList.Add(Convert.ToInt32(item));
            }
        }

        tmp = data["newItemIDList"];
        if(tmp != null) {
            var list = tmp as IList;
            foreach(var item in list) {
                newItemIDList.Add(Convert.ToInt32(item));
            }
        }


    }

    /// <summary>
    /// Each character adds its GetMetas() result in list order. LoadNeets passes each one back to
    /// the NeetType constructor.
    /// </summary>
    private object SaveNeets() {
        var data = new List<object>();
		foreach(var t in neets) {
			data.Add(t.GetMetas());
		}
        return data;
    }

    private void LoadNeets(object neetList) {

        // The as-cast requires a List<object>; another IList type would not match.
        var data = neetList as List<object>;

		foreach(var temp in data) {
            NeetType neetType = new NeetType(temp);
            neets.Add(neetType);
        }
    }
}
