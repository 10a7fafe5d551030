// 内職Viewとモデル
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UniRx;

using Ad;

public class WorkModel
{
    public WorkUI workUI;
    /// <summary>
    /// Time-over subscription of the current run; it disposes itself on the first time-over.
    /// </summary>
    private IDisposable WorkEnd;

    private WorkType type;
    private bool isUnlocked;

    /// <summary>
    /// True while a completion-dialog ad is playing; blocks a second ad and the drink bonus during
    /// it.
    /// </summary>
    private bool adPlaying = false;

    private Subject<Unit> onComplete;

    public WorkType WorkType { get { return this.type; } }

    public bool IsUnLocked { get { return isUnlocked; } }

    /// <summary>
    /// Lazily created; it must be called before a work completes, because TryShowCompletedDialog
    /// calls OnNext on the field directly.
    /// </summary>
    public IObservable<Unit> OnComplete()
    {
        return this.onComplete = this.onComplete ?? new Subject<Unit>();
    }

    private Subject<Unit> onSelectShowAd;
    public IObservable<Unit> OnSelectShowAd()
    {
        return this.onSelectShowAd = this.onSelectShowAd ?? new Subject<Unit>();
    }

    public void init(WorkType type)
    {
        this.type = type;
    }

    // 作業をはじめる
    public void RunWork(bool RunAutoWork = false)
    {
        // Checks run in order: a locked work shows the unlock dialog, a running work not yet
        // collectable blocks, and a collectable one is collected before this work restarts;
        // otherwise the work starts, directly when RunAutoWork is set, else after a confirm
        // dialog.
        if (!isUnlocked)
        {
            Debug.LogWarning("選択した内職はまだ開放できていない");
            ShowUnlockDialog();
            return;
        }

        Debug.LogWarning("work name is " + type.FetchWorkName());

        if (WorksController.runningWork.Value != null && !WorksController.canCollectReward)
        {
            Debug.LogWarning("既に実行中の内職がある");
            return;
        }

        if (WorksController.runningWork.Value != null && WorksController.canCollectReward)
        {
            TryAutoCollection(this);
            return;
        }

        if(RunAutoWork)
        {
            RunningWork(RunAutoWork);
        }else{
            // FetchDuration is in seconds and the dialog shows minutes, e.g. 90 gives "1.5".
            double TimeMinute = type.FetchDuration() / 60d;
            var dialog = Linker.Get<DialogController>().CreateConfirmRunWorkDialog(type.FetchWorkName(),TimeMinute.ToString(),type.FetchWorkItem()).GetComponent<DialogUI>();
            dialog.MyDialogModel.OnClickedDialogButton().Subscribe(flag =>
            {
                if (flag)
                {
                    Linker.Get<WorkListPage>().CloseList();
                    RunningWork(RunAutoWork);
                }

                dialog.MyDialogModel.CloseDialog();
            }).AddTo(dialog);
        }
    }

    private void RunningWork(bool RunAutoWork)
    {
        // A fresh run starts now; an auto run resumes from the saved StartWorkTiming, so time
        // passed while away counts toward the duration.
        var startTime = DateTime.UtcNow;
        if(RunAutoWork)
        {
            RunAutoWork = false;
            startTime= GameModel.Get<StatusDataRecorder>().StartWorkTiming;
            GameModel.Get<StatusDataRecorder>().StartWorkTiming = startTime; 

        }

        // The shared running work and the saved work type and start time are set together, so a
        // later run with RunAutoWork can resume.
        WorksController.runningWork.Value = this;

        GameModel.Get<StatusDataRecorder>().RuningWork = type;
        GameModel.Get<StatusDataRecorder>().StartWorkTiming = startTime; 

        ShowTimer();
        ShowWorkingItem();

        var timerModel = Linker.Get<TimerModel>();
        timerModel.RunTimer(startTime, type.FetchDuration());

        // Fires once on time-over: the subscription disposes itself and the completion dialog is
        // queued.
        WorkEnd = timerModel.OnTimeOver()
            .Subscribe(_ =>
            {
                TryShowCompletedDialog();
                WorkEnd.Dispose();
            })
            .AddTo(timerModel);
    }

    // 作業を終了したときに実行する。
    // プレゼントを与えて内職の終了の演出等を行う。
    public void CompleteWork(bool success = true)
    {
        // Rewards come from WorksController.runningWork, not this instance's type, so this must
        // run before the running work is cleared; with success false nothing is paid. Either way
        // the running state is cleared and the saved start reset to DateTime.MinValue.
        if (success)
        {
            Linker.Get<AudioPlayerConsole>().PlayBuySE();
            GameModel.instance.AddExp(WorksController.runningWork.Value.WorkType.GiveRewardExp());
            GameModel.instance.AddVirtualMoney(WorksController.runningWork.Value.WorkType.GiveRewardMoney());
        }
        else
        {
            Debug.Log("実行中の内職がスキップされた");
        }

        WorksController.runningWork.Value = null;
        GameModel.Get<StatusDataRecorder>().RuningWork = null;
        GameModel.Get<StatusDataRecorder>().StartWorkTiming = DateTime.MinValue;
        Linker.Get<WorksController>().DestroyShowingWorkItem();
    }

    private void ShowTimer()
    {
        Linker.Get<MainSceneController>().ShowTimer();
    }

    private void ShowWorkingItem()
    {
        Linker.Get<WorksController>().ShowWorkingItem("defalut_name");
    }

    private void ShowUnlockDialog()
    {
        // When TryUnlockWork passes, the dialog's confirm buys the work; otherwise the same dialog
        // is shown with its last argument false and no handler.
        if (type.TryUnlockWork())
        {
            var dialog = Linker.Get<DialogController>().CreateBuyWorkDialog(type.FetchWorkName(), type.FetchWorkItem(),type.UnlockLV(), type.UnlockMatsu(), type.UnlockAkatukasatu(),true).GetComponent<DialogUI>();
            dialog.MyDialogModel.OnClickedDialogButton().Subscribe(flag =>
            {
                if (flag)
                {
                    Unlock(false);
                }
                dialog.MyDialogModel.CloseDialog();
            }).AddTo(dialog);
        }
        else
        {
            Linker.Get<DialogController>().CreateBuyWorkDialog(type.FetchWorkName(), type.FetchWorkItem(),type.UnlockLV(), type.UnlockMatsu(), type.UnlockAkatukasatu(), false);
        }
    }

    // 赤塚によって開放する（はじめの内職はこれでは必要ない）
    private void BuyWork()
    {
        // Already unlocked works return before any cost is deducted. Int32.Parse throws if a cost
        // string is not a whole number.
        if(isUnlocked){
            return;
        }
        GameModel.instance.UseMatsu(Int32.Parse(type.UnlockMatsu()));
        GameModel.instance.UseVirtualMoney(Int32.Parse(type.UnlockAkatukasatu()));

        if (Linker.Get<WorkListPage>() != null)
        {
            Linker.Get<WorkListPage>().UpdateAkatsukaAndMatsu();
        }
        Linker.Get<AudioPlayerConsole>().PlayHeavyOKSE();
        // The unlock is recorded by work name after the costs are taken.
        GameModel.Get<UnlockRecorder>().AddUnlockWork(type.FetchWorkName());

        isUnlocked = true;
        Linker.Get<WorksController>().UnlockedSelectWork(type);
    }

    public void Unlock(bool freeUnlock = false)
    {
        // A free unlock only sets the flag: no cost, sound or unlock record.
        if (freeUnlock)
        {
            isUnlocked = true;
        }
        else
        {
            BuyWork();
        }
    }

    private void TryShowCompletedDialog(WorkModel NextWork = null)
    {
        // Polls each frame until no dialog is showing, then once fires onComplete and shows the
        // completion dialog; the subscription is tied to TimerModel's lifetime.
        Observable.EveryUpdate()
            .Where(_ => Linker.Get<DialogController>().NoShowingDialog)
            .Take(1)
            .Subscribe(_ =>
            {
                onComplete.OnNext(Unit.Default);
                ShowCompletedDialog();
            })
            .AddTo(Linker.Get<TimerModel>());
    }

    private void ShowCompletedDialog()
    {
        // Set before the dialog, so a RunWork call from now on collects instead of refusing.
        WorksController.canCollectReward = true;

        //广告展示限制.
        var canShowAd = false;
        // The ad is offered only from level 5 and when AdSelector can show one; the button handler
        // checks both again.
        if (GameModel.Get<StatusDataRecorder>().Level >= 5)
        {
            canShowAd = Linker.Get<AdSelector>().CanShowAd;
        }

        var dialog = Linker.Get<DialogController>().CreateWorkCompleted(
            type.FetchWorkName(),
            type.GiveRewardExp().ToString(),
            type.GiveRewardMoney().ToString(),
            canShowAd
        ).GetComponent<DialogUI>();
     

        dialog.MyDialogModel.OnClickedDialogButton().Subscribe(flag =>
        {
            // The drink bonus is used on any button press, before the ad choice, so it stacks with
            // the ad's ×2, for example 1.5 × 2 = 3×; a press while the ad plays uses none.
            if (!adPlaying && GameModel.Get<StatusDataRecorder>().DrinkCount > 0)
            {
                GameModel.Get<StatusDataRecorder>().AddExpMultipe *= 1.5f;
                GameModel.Get<StatusDataRecorder>().AddMoneyMultipe *= 1.5f;

                GameModel.Get<StatusDataRecorder>().DrinkCount -= 1;
            }

            if (flag)
            {
                //check lv and ad
                if (GameModel.Get<StatusDataRecorder>().Level < 5 || !Linker.Get<AdSelector>().CanShowAd)
                {
                    Linker.Get<TimerUI>().OnClick();
                    dialog.MyDialogModel.CloseDialog();

                }
                else
                {
                    // Presses during a playing ad are ignored, so the multipliers double once per
                    // ad.
                    if (adPlaying) return;

                    adPlaying = true;
                    Linker.Get<AdSelector>().ShowAdCompleted()
                        .Subscribe(_ =>
                        {
                            // After the ad both multipliers double, and the dialog closes through
                            // the same TimerUI.OnClick path as the other buttons.
                            adPlaying = false;
                            GameModel.Get<StatusDataRecorder>().AddExpMultipe *= 2f;
                            GameModel.Get<StatusDataRecorder>().AddMoneyMultipe *= 2f;

                            Linker.Get<TimerUI>().OnClick();
                            dialog.MyDialogModel.CloseDialog();
                        })
                        .AddTo(dialog);
                    OnSelectedShowAdButton();
                }
            }
            else
            {
                Linker.Get<TimerUI>().OnClick();   
                dialog.MyDialogModel.CloseDialog();
            }
        }).AddTo(dialog);
    }

    private void OnSelectedShowAdButton()
    {
        if (onSelectShowAd != null)
        {
            onSelectShowAd.OnNext(Unit.Default);
        }
        else
        {
            Debug.LogWarning("onSelectShowAd is null");
        }
    }

    private void TryAutoCollection(WorkModel NextWork)
    {
        // Reached from RunWork when a finished work awaits collection: TimerUI.OnClick is
        // triggered first, then RunWork runs again for NextWork without auto start.
        Linker.Get<TimerUI>().OnClick();
        NextWork.RunWork(false);
    }
}
