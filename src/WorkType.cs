/*
 * Holds one work entry read from a dictionary-like source: rewards, duration, name, item and
 * unlock requirements. GetMeta writes the same keys back into a new Hashtable, using "unlock_aka"
 * for the akatsuka requirement. TryUnlockWork compares the requirements with StatusDataRecorder's
 * level and money.
 */
using System.Collections;
using System;
public class WorkType:IWork {
	private double reward_exp;
	private double reward_money;
	private int unlock_level;
	private int unlock_matsu;
	private int unlock_akatukasatu;
	private string work_name;
	private string work_item;
	private double duration;

	/// <summary>
	/// source must be an IDictionary, or the first lookup throws on the null table. A key it lacks
	/// yields null, which Convert turns into 0 or an empty string.
	/// </summary>
	public WorkType (object source) {
		IDictionary table = source as IDictionary;
		
		this.reward_exp = Convert.ToDouble (table["reward_exp"]);
		this.reward_money = Convert.ToDouble (table["reward_money"]);
		this.duration = Convert.ToDouble (table["duration"]);
		this.work_name = Convert.ToString (table["work_name"]);
		this.work_item = Convert.ToString (table["work_item"]);
		this.unlock_level = Convert.ToInt32 (table["unlock_level"]);
		this.unlock_matsu = Convert.ToInt32 (table["unlock_matsu"]);
		this.unlock_akatukasatu = Convert.ToInt32 (table["unlock_aka"]);
	}

	public Hashtable GetMeta (){
		Hashtable table = new Hashtable();
		table.Add("reward_exp",reward_exp);
		table.Add("reward_money",reward_money);
		table.Add("duration",duration);
		table.Add("work_name",work_name);
		table.Add("work_item",work_item);
		table.Add("unlock_level",unlock_level);
		table.Add("unlock_matsu",unlock_matsu);
		table.Add("unlock_aka",unlock_akatukasatu);
		return table;
	}

	/// <summary>
	/// Rewards are stored as double and the cast truncates toward zero, so 12.9 gives 12;
	/// GiveRewardMoney does the same.
	/// </summary>
	public int GiveRewardExp(){
		return (int)reward_exp;
	}
	public int GiveRewardMoney(){
		return (int)reward_money;
	}
	public double FetchDuration(){
		return duration;
	}
	public string FetchWorkName(){
		return work_name;
	}
	public string FetchWorkItem(){
		return work_item;
	}
	///// LevelSystem /////
	public string UnlockLV(){
		return unlock_level.ToString();
	}
	public string UnlockAkatukasatu(){
		return unlock_akatukasatu.ToString();
	}
	public string UnlockMatsu(){
		return unlock_matsu.ToString();
	}
	/// <summary>
	/// All three conditions must hold at once, and nothing is spent here. Example: a requirement of
	/// level 5, matsu 0 and akatsuka 100 is met by Level 5, RealMoney 0 and VirtualMoney 100.
	/// </summary>
	public bool TryUnlockWork(){
		if(GameModel.Get<StatusDataRecorder>().Level >= unlock_level 
		   && GameModel.Get<StatusDataRecorder>().RealMoney>= unlock_matsu 
		   && GameModel.Get<StatusDataRecorder>().VirtualMoney >= unlock_akatukasatu) {
			return true;
		}
		return false;
	}
}
