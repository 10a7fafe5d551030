/*
 * Builds modal dialogs from prefabs through CloneObjectCreater and keeps at most one alive in
 * dialog. Every Create method first destroys the shown dialog, then instantiates its prefab. It
 * gives the DialogUI a fresh DialogModel, fills the fields that prefab shows, and sets dialogOn.
 * Each one subscribes to the model's OnClose so that closing destroys the dialog. Callers get the
 * GameObject back and can subscribe to the same OnClose to react afterwards. OnClicked forwards a
 * button press to the shown dialog's model.
 */
using System;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

public class DialogController : MonoBehaviour {

  [SerializeField] GameObject noImagePrefab;
  /// <summary>
  /// The one dialog currently shown; each Create call replaces it.
  /// </summary>
  GameObject dialog;

  [SerializeField] GameObject imagePrefab;
  [SerializeField] GameObject snsPrefab;
  [SerializeField] GameObject newPrefab;
  [SerializeField] GameObject buyMatsuPrefab;
  [SerializeField] GameObject unlockWorkPrefab;
  [SerializeField] GameObject runWorkPrefab;
  [SerializeField] GameObject workCompletedPrefab;
  [SerializeField] GameObject noHavingMatsuPrefab;
  /// <summary>
  /// Set by every Create method, and cleared when the showing dialog is destroyed.
  /// </summary>
  bool dialogOn;
  public bool DialogOn
  {
    get { return dialogOn; }
  }
  public bool NoShowingDialog{
    get{
      // Unity's overloaded == reports a destroyed object as null only after the deferred Destroy
      // has run, whereas DialogOn is cleared at once in DestroyShowingDialog.
      return dialog==null;
    }
  }
  /// <summary>
  /// Applied only to the buy, unlock-work, run-work, work-completed and no-money dialogs; the
  /// others keep the position set in their prefab.
  /// </summary>
  Vector3 dialogPos = new Vector3(0,150,0);
  public GameObject CreateDialog(string title="title",
                                 string message="message",
                                 bool showYesButton=true,
                                 Transform parent=null){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    // Text-only dialogs default to the RoomsController transform as parent.
    if(parent==null){
      parent = Linker.Get<RoomsController>().transform;
    }
    dialog = Linker.Get<CloneObjectCreater>()
           .Create(noImagePrefab, parent);
    DialogUI myUI = dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    myUI.ShowTitle(title);
    myUI.ShowMessage(message);
    myUI.ShowButton(showYesButton);

    dialogOn = true;
    // AddTo disposes this subscription together with the dialog object, so a replaced dialog
    // leaves no live handler behind.
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  /// <summary>
  /// Same flow as the text-only overload, using imagePrefab plus a sprite and an optional SNS
  /// button.
  /// </summary>
  public GameObject CreateDialog(Sprite sprite,
                                 string title="title",
                                 string message="message",
                                 bool showYesButton=true,
                                 bool showSnsButton=false,
                                 Transform parent=null){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    if(parent==null){
      parent = Linker.Get<RoomsController>().transform;
    }

    dialog = Linker.Get<CloneObjectCreater>()
      .Create(imagePrefab, parent);
    DialogUI myUI = dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    myUI.ShowTitle(title);
    myUI.ShowSprite(sprite);
    myUI.ShowMessage(message);
    myUI.ShowButton(showYesButton);
    myUI.ShowSnsButton(showSnsButton);
    dialogOn = true;
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  /// <summary>
  /// Unlike the two CreateDialog overloads, the parent has no default here.
  /// </summary>
  public GameObject CreateBuyMatsuDialog(Transform parent){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    dialog = Linker.Get<CloneObjectCreater>()
      .Create(buyMatsuPrefab, parent);
    dialog.GetComponent<RectTransform>().anchoredPosition3D = dialogPos;
    DialogUI myUI=dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    dialogOn = true;
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  public GameObject CreateSnsDialog(Sprite sprite){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    // SNS, news and work dialogs are parented to MainSceneController's parent transform rather
    // than to RoomsController.
    dialog = Linker.Get<CloneObjectCreater>()
           .Create(snsPrefab, Linker.Get<MainSceneController>().transform.parent);
    DialogUI myUI = dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    myUI.ShowSprite(sprite);
    dialogOn = true;
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  public GameObject CreateNewsDialog(){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    dialog = Linker.Get<CloneObjectCreater>()
           .Create(newPrefab, Linker.Get<MainSceneController>().transform.parent);
    DialogUI myUI=dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    dialogOn = true;
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  /// <summary>
  /// All figures arrive already formatted as strings and are shown as given.
  /// </summary>
  public GameObject CreateBuyWorkDialog(string WorkName,
                                        string WorkIcon,
                                        string workLV,
                                        string buyMatsu,
                                        string buyMoney,
                                        bool showYesButton
                                        ){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    // Loaded by file name from the Resources folder "WorkIcons/". Resources.Load returns null when
    // nothing matches, and that null goes to ShowSprite.
    Sprite icon = Resources.Load<Sprite>("WorkIcons/"+WorkIcon);

    dialog = Linker.Get<CloneObjectCreater>()
      .Create(unlockWorkPrefab, Linker.Get<MainSceneController>().transform.parent);

    dialog.GetComponent<RectTransform>().anchoredPosition3D = dialogPos;

    DialogUI myUI = dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    myUI.ShowTitle(WorkName);
    myUI.ShowSprite(icon);
    myUI.ShowButton(showYesButton);
    myUI.ShowWorkLevel(workLV);
    myUI.ShowWorkBuyMatsu(buyMatsu);
    myUI.ShowWorkBuyMoney(buyMoney);
    dialogOn = true;

    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  public GameObject CreateConfirmRunWorkDialog(string WorkName, string time, string WorkIcon){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    dialog = Linker.Get<CloneObjectCreater>()
           .Create(runWorkPrefab,Linker.Get<MainSceneController>().transform.parent);
    dialog.GetComponent<RectTransform>().anchoredPosition3D = dialogPos;
    DialogUI myUI = dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    myUI.ShowTitle(WorkName);
    myUI.ShowWorkTime(time);
    myUI.ShowSprite(Resources.Load<Sprite>("WorkIcons/"+WorkIcon));
    dialogOn = true;
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  public GameObject CreateWorkCompleted(
                                        string WorkName,
                                        string RewardExp,
                                        string RewardMoney,
                                        bool ShowYesButton
                                        ){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    dialog = Linker.Get<CloneObjectCreater>()
      .Create(workCompletedPrefab, Linker.Get<MainSceneController>().transform.parent);

    dialog.GetComponent<RectTransform>().anchoredPosition3D = dialogPos;
    DialogUI myUI = dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    myUI.ShowTitle(WorkName);
    myUI.ShowRewardExp(RewardExp);
    myUI.ShowRewardMoney(RewardMoney);
    myUI.ShowButton(ShowYesButton);
    dialogOn = true;
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  public GameObject CreateNoHavingMatsuDialog(){
    if(dialog!=null){
      DestroyShowingDialog();
    }
    dialog = Linker.Get<CloneObjectCreater>()
           .Create(noHavingMatsuPrefab,Linker.Get<MainSceneController>().transform.parent);
    dialog.GetComponent<RectTransform>().anchoredPosition3D = dialogPos;
    DialogUI myUI = dialog.GetComponent<DialogUI>();
    myUI.init(new DialogModel());
    dialogOn = true;
    myUI.MyDialogModel.OnClose()
      .Subscribe(_=>DestroyShowingDialog())
      .AddTo(dialog);
    return dialog;
  }

  /// <summary>
  /// Assumes a dialog is showing; the model decides what the yes or no press does.
  /// </summary>
  public void OnClicked(bool isYesButton){
    dialog.GetComponent<DialogUI>().MyDialogModel.OnClickAnyButton(isYesButton);
  }
  /// <summary>
  /// Runs both when a dialog closes and when a Create call replaces one. It clears the flag even
  /// when there is nothing to destroy, and Unity carries out the Destroy at the end of the frame.
  /// </summary>
  void DestroyShowingDialog(){
    if(dialog==null){
      Debug.Log("消すダイヤログ存在しない");
    }
    dialogOn = false;
    Destroy(dialog);
  }
}
