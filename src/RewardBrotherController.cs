/*
 * Spawns a clickable character that plays a reward. Start either runs the timer at once or waits
 * each frame until level reaches 3, taking the first match only. The coroutine waits 180 seconds
 * and then until the player is in the living room. It then replaces any existing character with a
 * new one. A click opens the reward once, and its end destroys the character, which restarts the
 * timer.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using System;
 
public class RewardBrotherController : MonoBehaviour {

    [SerializeField]
    GameObject rewardBrotherPrefab;

    GameObject brother;

    /// <summary>
    /// True from the coroutine's start until CreateRewardBrother, and RunTimeCounter refuses to
    /// start while it is set.
    /// </summary>
    bool timerRunning;

    public bool BrotherIsLiving{
        get{
            return brother != null;
        }
    }

    /// <summary>
    /// Blocks further clicks from reopening the reward until OnEnd clears it.
    /// </summary>
    bool adPlaying;

    Subject<RewardBrotherUI> createRewardBrother = new Subject<RewardBrotherUI>();

    void Start () {
        if(GameModel.Get<StatusDataRecorder>().Level >= 3){
            RunTimeCounter();
        }else{
            Observable.EveryUpdate()
            .Where(_=>GameModel.Get<StatusDataRecorder>().Level >= 3)
            .Take(1)
            .Subscribe(_=>{
                RunTimeCounter();
            })
            .AddTo(gameObject);
        }
	}

    //3分ごとに広告付きお兄さんを生成する
    GameObject CreateRewardBrother(){
        timerRunning = false;
        // This local shadows the field; the field is assigned only on return.
        var brother = Linker.Get<CloneObjectCreater>().Create(rewardBrotherPrefab,Linker.Get<RoomsController>().brotherBox)
            .GetComponent<RewardBrotherUI>();
        //画面外から登場させるため2D座標から3D座標に変換する
        brother.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(600,-500,0);
        brother.init(new RewardBrotherModel());
        brother.OnClicked().Subscribe(_=>{
            if(!adPlaying){
                Linker.Get<RoomsController>().OnClickButton(brother.Button);
                brother.MyBrother.OpenReward(brother.gameObject);
                adPlaying = true;
            }
        })
        .AddTo(brother);
        brother.MyBrother.OnEnd()
        .Subscribe(_=>{
            adPlaying = false;
            DestroyBrother();
        })
        .AddTo(brother);
        OnCreateRewardBrother(brother);
        return this.brother = brother.gameObject;
    }

    IEnumerator AutoCreateBrother(){
        timerRunning = true;
        yield return new WaitForSeconds(180);
        //部屋の扉の画面からで広告付きお兄さんを登場
        //部屋にいない時は待機
        while(true){
            yield return null;
            if(RoomsController.InLivingRoom)break;
        }
            
        if(this.brother != null){
            Destroy(this.brother);
        }
        brother = CreateRewardBrother();
    }
        
    public void RunTimeCounter(){
        if(timerRunning || GameModel.Get<StatusDataRecorder>().Level < 3){
            Debug.Log("兄弟生成するタイマーは実行まだできない");
            return;
        }

        // When offline, no countdown starts; a later RunTimeCounter call is needed.
        if(Application.internetReachability == NetworkReachability.NotReachable){
            Debug.Log("インターネット接続していないためレワード兄弟出せない");
            return;
        }

        // Stopping by name first makes each call restart the full 180-second wait.
        StopCoroutine("AutoCreateBrother");
        StartCoroutine("AutoCreateBrother");
    }

    public void DestroyBrother(){
        if(brother == null)return;
        Debug.LogWarning("delete brother");
        // timerRunning was already cleared by CreateRewardBrother, so this starts a new countdown
        // before the old character is destroyed.
        RunTimeCounter();
        Destroy(brother);
    }

    void OnCreateRewardBrother(RewardBrotherUI brother){
        if(createRewardBrother != null){
            createRewardBrother.OnNext(brother);
        }
    }

    public IObservable<RewardBrotherUI> CreateRewardBrotherAsObservable(){
        // Created lazily here if the field was null.
        return createRewardBrother ?? (createRewardBrother = new Subject<RewardBrotherUI>());
    }
}
