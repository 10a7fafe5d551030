/*
 * Tracks exp against a per-level requirement table and raises the player level when the exp bar is
 * shown. init must run first: it fills the static levels table, picks the current requirement and
 * subscribes to the bar's OnShowed. LevelUp only adds exp; the subscription checks it and advances
 * one level per showing, capping at 66.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class LevelModel : MonoBehaviour {

	int levelUpNeedExp = 100;
	System.IDisposable disposable;

	//レベルを上げるのに必要な経験値の対応表
	static Dictionary<int, int> levels = new Dictionary<int, int>();

	public float Progress {
		get {
			Debug.LogWarning ("cache exp is " + GameModel.Get<StatusDataRecorder>().CacheExp);
			Debug.LogWarning ("levelup need exp " + levelUpNeedExp);
			// CacheExp 50 against a requirement of 100 gives 0.5.
			return GameModel.Get<StatusDataRecorder> ().CacheExp / (float)levelUpNeedExp;
		}
	}

	void Start () {
	}


	public void init(IDictionary levelJson) {
		levels.Clear ();
		IList list = levelJson["levels"] as IList;
		foreach (IDictionary level in list) {
			int needLevel = System.Convert.ToInt32 (level ["level"]);
			int needValue = System.Convert.ToInt32 (level ["value"]);
			levels [needLevel] = needValue;
		}

		int nowLevel = GameModel.Get<StatusDataRecorder> ().Level;
		foreach (KeyValuePair<int, int> pair in levels) {
			if (pair.Key == nowLevel) {
				levelUpNeedExp = pair.Value;
				break;
			}
		}

		disposable = Linker.Get<RoomsController> ()
			.ExpBar.OnShowed()
			.Subscribe (_ =>{
			if(TryLevelUp( GameModel.Get<StatusDataRecorder>().CacheExp)) {
				GameModel.Get<StatusDataRecorder>().Level += 1;
				Linker.Get<MainSceneController>().TryShowReview();
				// At 66 the level is pinned, CacheExp is set to the requirement so the bar reads
				// full, and the subscription is disposed.
				if (GameModel.Get<StatusDataRecorder> ().Level >= 66) {
					GameModel.Get<StatusDataRecorder> ().Level = 66;
					GameModel.Get<StatusDataRecorder> ().CacheExp = levelUpNeedExp;
					Linker.Get<MainSceneController>().UpdateStatusUI (false, true);
					disposable.Dispose ();
					return;
				}
				// Exp restarts at 0 for the new level, so 130 of 100 begins the next level at 0;
				// levels must hold the new level or the lookup throws.
				GameModel.Get<StatusDataRecorder>().CacheExp = 0;
				levelUpNeedExp = levels[GameModel.Get<StatusDataRecorder>().Level];
				Linker.Get<MainSceneController>().UpdateStatusUI (false, true);
				ResetLevelBar();
			}
		}).AddTo (Linker.Get<RoomsController>().ExpBar.gameObject);
	}

	void ResetLevelBar() {
		// Waits 10 update frames before emptying the bar; AddTo(this) drops the timer if this
		// component is destroyed first.
		Observable.TimerFrame(10, FrameCountType.Update)
			.Subscribe(_ =>{
			Linker.Get<RoomsController>().UpdateExpBar(0);
		}).AddTo(this);
	}

	/*
	 * addExp:獲得経験値
	 */
	public void LevelUp(int nowPlayerLevel, int addExp) {
		// At 66 the gained exp is discarded; otherwise the requirement is refreshed for the given
		// level before the exp is added.
		if (nowPlayerLevel == 66) {
			return;
		}
		foreach (KeyValuePair<int, int> pair in levels) {
			if (pair.Key == nowPlayerLevel) {
				levelUpNeedExp = pair.Value;
				break;
			}
		}
		GameModel.Get<StatusDataRecorder> ().TotalExp += addExp;
		GameModel.Get<StatusDataRecorder> ().CacheExp += addExp;
	}

	private bool TryLevelUp(int nowExp)
	{
		if( levelUpNeedExp <= nowExp ){
			return true;
		}
		return false;
	}
}
