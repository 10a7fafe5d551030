/*
 * Shows a login dialog that either grants or takes virtual money, depending on whether the
 * selected character's Rank is at least 6. The change is applied only when the dialog closes, and
 * then OnCloseLoginBounes is emitted for whoever is waiting.
 */
using UniRx;
using System;
using UnityEngine;

public class LoginBounesController : MonoBehaviour {

  Subject<Unit> onCloseLoginBounes;
  public IObservable<Unit> OnCloseLoginBounes(){
    return onCloseLoginBounes ?? (onCloseLoginBounes=new Subject<Unit>());
  }
  public void ShowLoginBounes(){
    ShowingLoginBounes();
  }
  private void ShowingLoginBounes(){
    var isWorking = GameModel.Get<StatusDataRecorder>()
                  .GetNeet(MainSceneController.SelectedCharacter)
                  .Rank >= 6;
    if(!isWorking){
      ShowDialog(false);
    }else{
      ShowDialog(true);
    }
  }

  void ShowDialog(bool isPlusDialog=false){
    int reward = 0;
    string title = "お知らせ";
    string message = "リワードは"+reward;

    if(isPlusDialog){
      // The gain is the player's Level times 3; for example, level 4 gives 12.
      reward = AddRewardValue();
      message = "ギャンブルで赤塚札を"+reward+"枚獲得しました";
    }else{
      reward = MinusRewardValue();
      message = "ギャンブルで赤塚札を"+reward+"枚スってしまいました。。。";
    }

    var dialog = Linker.Get<DialogController>()
      .CreateDialog(title, message, false, Linker.Get<MainSceneController>().transform.parent);
    dialog.GetComponent<DialogUI>().MyDialogModel.OnClose()
      .Subscribe(_=>{
          if(isPlusDialog){
            GameModel.instance.AddVirtualMoneyFromBrothers(reward);
          }else{
            // With a balance of zero or less nothing is deducted; otherwise the fixed 5 is passed
            // to UseVirtualMoney.
            if(GameModel.Get<StatusDataRecorder>()
               .VirtualMoney<=0){
              TryCloseLoginBounes();
              return;
            }
            GameModel.instance.UseVirtualMoney(reward);
          }
          TryCloseLoginBounes();
      })
      .AddTo(dialog);
  }

  private int AddRewardValue(){
    int level = GameModel.Get<StatusDataRecorder>().Level;
    return level*3;
  }
  private int MinusRewardValue(){
    return 5;
  }

  public void TryCloseLoginBounes(){
    // Emits only if OnCloseLoginBounes() was called earlier to create the subject.
    if(onCloseLoginBounes!=null){
      onCloseLoginBounes.OnNext(Unit.Default);
    }
  }
}
