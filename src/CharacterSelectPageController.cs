/*
 * Runs the character-selection screen. Tapping an icon toggles its highlight frame and records its
 * name. Starting stores that name in MainSceneController.SelectedCharacter and in the saved
 * StatusDataRecorder record, then asks MainSceneController to build the main page. The return
 * arrow, shown only by init(true), later tells OnStart that this is a retry.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class CharacterSelectPageController : MonoBehaviour {

  [SerializeField] List<GameObject> characterIcons;
  [SerializeField] List<GameObject> iconFrames;
  [SerializeField] GameObject returnArrow;
  GameObject selectedIcon;
  /// <summary>
  /// OnStart reads this only while selectedIcon is set, so at that point it equals the selected
  /// icon's name.
  /// </summary>
  string SelectedName="Osomatsu";

  public void init(bool againSelect){
    // An unsaved character is stored as the literal string "null", not as a null reference; in
    // that case the screen stays up for a first pick.
    if(GameModel.Get<StatusDataRecorder>()
                   .SelectedNeetName=="null"){
      return;
    }
    // False skips selection entirely and reuses the saved name; true keeps the screen open for
    // choosing again.
    if(againSelect){
      returnArrow.SetActive(true);
    }else{
      MainSceneController.SelectedCharacter = GameModel.Get<StatusDataRecorder>()
        .SelectedNeetName;

      Linker.Get<MainSceneController>().
        CreateMainPage(gameObject, false);
    }
  }

  public void OnClickedIcon(GameObject icon){
    Debug.Log("onclicked icon "+icon.name);
    PlayButtonSE();
    // Clicking the already selected icon deselects it, so OnStart refuses until another icon is
    // chosen.
    if(selectedIcon!=null && icon.name==selectedIcon.name){
      Debug.LogWarning("the icon is selected");
      ResetIconStatus();
      selectedIcon=null;
      return;
    }
    selectedIcon = icon;
    ResetIconStatus();
    foreach(GameObject frame in iconFrames){
      // A frame belongs to an icon by the naming rule "SelectedStatus_" + icon name. If no frame
      // matches, the icon is still selected but nothing is highlighted.
      if("SelectedStatus_"+icon.name==frame.name){
        frame.SetActive(true);
        break;
      }
    }
    SelectedName = icon.name;
  }

  public void OnStart(){
    Linker.Get<AudioPlayerConsole>().PlayHeavyOKSE();
    if(selectedIcon==null){
      Debug.LogWarning("please select character");
      return;
    }
    Debug.Log("game start");
    bool fromRetry=false;
    // The arrow is active only after init(true), so its state marks a retry and the old rooms
    // object is destroyed first.
    if(returnArrow.activeSelf){
      Destroy(Linker.Get<RoomsController>().gameObject);
      fromRetry = true;
    }

    MainSceneController.SelectedCharacter = SelectedName;
    GameModel.Get<StatusDataRecorder>()
      .SelectedNeetName = MainSceneController.SelectedCharacter;
    //メインシーンへ移行
    Linker.Get<MainSceneController>().
      CreateMainPage(gameObject, fromRetry);
  }

  void ResetIconStatus(){
    foreach(GameObject frame in iconFrames){
      frame.SetActive(false);
    }
  }

  void PlayButtonSE(){
    Linker.Get<AudioPlayerConsole>().PlayButtonSE();
  }

  public void CloseCharacterSelect(){
    Linker.Get<AudioPlayerConsole>().PlayCloseSE();
    Destroy(gameObject);
  }
}
