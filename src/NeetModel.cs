/*
 * Drives closeness gains for the NeetType chosen by init; the neet field is static, so every
 * NeetModel shares the one most recently initialized.
 */
using UnityEngine;
using MiniJSON;

public class NeetModel {
	private const int IncreaseValue = 1;
	int tapcount = 0;
	static NeetType neet;

	public NeetType type{
		get{
			return neet;
		}
	}

	public void init(string name) {
		neet = GameModel.Get<StatusDataRecorder> ().GetNeet (name);
	}
    
	public NeetType.PopupMark IncreaseCloseness() {
        NeetType.PopupMark markType = NeetType.PopupMark.Blank;
        
        RecordTapNeetCount();
        LotteryConsole console = Linker.Get<LotteryConsole>();
        // A success probability of 30 gives threshold 70 for the lottery; on success closeness
        // rises by 1, unlocks are rechecked, and a mark is returned only when closeness is a
        // multiple of 3.
        float threshold = (100f - (float)neet.CloseNessSuccessProbability);
        if (console.CanRun(threshold))
        {
            neet.IncreaseCloseness(IncreaseValue);
            Debug.Log("neet.Closeness:"+ neet.Closeness);
            GameModel.CheckUnlock();
            markType = neet.Closeness % 3 == 0 ? neet.popupMarkType : NeetType.PopupMark.Blank;
        }else{
            Debug.Log ("closeness cant increase");
        }
        return markType;
    }

	private void RecordTapNeetCount() {
		neet.OnTapped ();
	}

	private void DropCoins() {
		Debug.Log ("drop coins");
		Linker.Get<MainSceneController>().DropItems ();
		tapcount = 0;
	}
}
