/*
 * Runs one reward offer: OpenReward draws a reward type, computes its amount from the player's
 * level and shows a dialog offering it for watching an ad. Accepting fires onClickPlayAd, waits
 * for AdSelector's completion and pays the reward; declining closes the dialog unpaid. Both paths
 * close the dialog and fire onEnd, so OnEnd and OnClickiPlayAd must be called before OpenReward,
 * because the subjects are created lazily there and used directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using System;

using Ad;

public class RewardBrotherModel
{
    GameObject brotherUI;

    List<int> baseReward = new List<int>{
        100,200,300,400
    };

    List<string> rewardType = new List<string>{
        "経験値","赤塚札","松"
    };

    private Subject<Unit> onEnd;
    public IObservable<Unit> OnEnd()
    {
        // Created on the first call and reused, so every subscriber shares one subject.
        return onEnd = onEnd ?? new Subject<Unit>();
    }

    private Subject<Unit> onClickPlayAd;
    public IObservable<Unit> OnClickiPlayAd()
    {
        return onClickPlayAd = onClickPlayAd ?? new Subject<Unit>();
    }

    public void OpenReward(GameObject brotherUI)
    {
        this.brotherUI = brotherUI;
        ShowAdReward();
    }

    private void ShowAdReward()
    {
        string rewardTypeName = LotteryRewardType();
        int reward = GetReward(rewardTypeName);

        string unitSuffix = string.Empty;

        if (rewardTypeName == "松"){
            unitSuffix = "個\n獲得できるよ";
        }else if (rewardTypeName == "赤塚札"){
            unitSuffix = "枚\n獲得できるよ";
        }else{
            unitSuffix = "\n獲得できるよ";
        }
        var dialog = ShowDialog("ラッキーチャンス！", "動画を見たら\n" +rewardTypeName + "を" + reward + unitSuffix);

        // Yes starts the ad and disables the OK button so a second press cannot start another; No
        // calls GiveReward with its defaults, which closes without paying. The subscription is
        // disposed with the dialog.
        dialog.GetComponent<DialogUI>().MyDialogModel.OnClickedDialogButton().Subscribe(yes =>
        {
            if (yes)
            {
                Debug.LogWarning("******* show ad");
                var okButton = dialog.GetComponent<DialogUI>().OKButton;
                PlayAd(dialog, rewardTypeName, reward);
                okButton.GetComponent<Button>().enabled = false;
            }
            else
            {
                GiveReward(dialog);
            }
        }).AddTo(dialog);
    }

    private GameObject ShowDialog(string title, string message, bool showYesButton = true)
    {
        return Linker.Get<DialogController>().CreateDialog(title, message, showYesButton);
    }

    private void PlayAd(GameObject dialog, string rewardTypeName, int baseReward)
    {
        Debug.Log("*******show reward ad");
        System.IDisposable showedDisposable = null;
        onClickPlayAd.OnNext(Unit.Default);

        // The subscription disposes itself after the first completion, so one ad pays once; it is
        // also tied to brotherUI's lifetime.
        showedDisposable = Linker.Get<AdSelector>().ShowAdCompleted()
            .Subscribe(_ =>
            {
                Debug.LogWarning("******* show ad completed");
                GiveReward(dialog,rewardTypeName,baseReward);
                showedDisposable.Dispose();
            })
            .AddTo(brotherUI);
    }

    private void GiveReward(GameObject dialog, string rewardTypeName = "",int reward = 0)
    {
        // The defaults mark a declined offer: nothing is paid, but the dialog still closes and
        // onEnd still fires.
        if (reward == 0 && rewardTypeName == string.Empty){
            // クローズだけ閉じて
            Debug.Log("リワード受け取らなかった");
            dialog.GetComponent<DialogUI>().MyDialogModel.CloseDialog();
            onEnd.OnNext(Unit.Default);
            return;
        }

        Debug.LogWarning("******* give brother reward");
        if (rewardTypeName == "経験値"){
            GameModel.instance.AddExp(reward);
        }else if (rewardTypeName == "赤塚札"){
            GameModel.instance.AddVirtualMoneyFromBrothers(reward);
        }else{
            // 松
            GameModel.instance.AddMatsu(reward);
        }

        dialog.GetComponent<DialogUI>().MyDialogModel.CloseDialog();
        onEnd.OnNext(Unit.Default);
        
    }

    private string LotteryRewardType()
    {
        string rewardKind = string.Empty;
        // Types are tried in list order and the first passing CanRun check wins, with thresholds
        // 40, 70 and 90; if none passes, the first type is used.
        foreach (string key in rewardType)
        {
            if (key == "経験値")
            {
                if (Linker.Get<LotteryConsole>().CanRun(40))
                {
                    rewardKind = key;
                    break;
                }
            } else if (key == "赤塚札"){
                if (Linker.Get<LotteryConsole>().CanRun(70))
                {
                    rewardKind = key;
                    break;
                }
            } else if (key == "松")
            {
                if (Linker.Get<LotteryConsole>().CanRun(90))
                {
                    rewardKind = key;
                    break;
                }
            }
        }

        if(rewardKind == string.Empty)
        {
            rewardKind = "経験値";
        }

        return rewardKind;
    }

    /// <summary>
    /// Amounts are level × 1.5 truncated for the AddExp type (level 7 gives 10), level × 5 for the
    /// AddVirtualMoneyFromBrothers type (35) and a fixed 3 for the AddMatsu type; an unknown name
    /// falls through to the level × 1.5 value.
    /// </summary>
    private int GetReward(string rewardTypeName)
    {
        int reward = 0;
        if (rewardTypeName == "経験値"){
            reward = (int)(GameModel.Get<StatusDataRecorder>().Level * 1.5f);
            return reward;
        }

        if (rewardTypeName == "赤塚札"){
            reward = GameModel.Get<StatusDataRecorder>().Level * 5;
            return reward;
        }

        if (rewardTypeName == "松"){
            reward = 3;
            return reward;
        }    

        if (reward == 0){
            reward = (int)(GameModel.Get<StatusDataRecorder>().Level * 1.5f);
        }    

        return reward;

    }

}
