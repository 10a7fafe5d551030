/*
 * One kind of work: metadata, exp and money rewards, duration, name, item and unlock checks.
 */
using System.Collections;

// 内職の種類（報酬・時間・開放条件）

public interface IWork {
	Hashtable GetMeta();
	int GiveRewardExp();
	int GiveRewardMoney();
	double FetchDuration();
	string FetchWorkName();
	string FetchWorkItem();
	string UnlockLV();
	string UnlockAkatukasatu();
	string UnlockMatsu();
	bool TryUnlockWork();
}
