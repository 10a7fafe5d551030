/*
 * Manages speech bubbles over the shown character. Start parses clotheFukidashiJson into
 * FukidashiType entries. SelectClotheFukidashi copies the matching message into the character's
 * model. ShowFukidashi creates a bubble whose prefab and position depend on the current sprite
 * name. Only one bubble exists at a time, and closing goes through the bubble's model so that a
 * single OnClose handler clears the field and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UniRx;
using UnityEngine;

public class FukidashiController : MonoBehaviour {
  [SerializeField] TextAsset clotheFukidashiJson;
  [SerializeField] GameObject standFukidashiPrefab;
  [SerializeField] GameObject sitFukidashiPrefab;
  [SerializeField] GameObject sleepFukidashiPrefab;
  [SerializeField] GameObject spSleepFukidashiPrefab;
  [SerializeField] Vector3 sitPos;
  [SerializeField] Vector3 standPos;
  [SerializeField] Vector3 sleepPos;
  [SerializeField] Vector3 specialPos;
  Dictionary<string, List<FukidashiType>> fukidashiLists = new Dictionary<string, List<FukidashiType>>();
  List<FukidashiType> FUKIDASHIS = new List<FukidashiType>();
  List<string> neetsName = new List<string>{
    "Osomatsu",
    "Karamatsu",
    "Choromatsu",
    "Ichimatsu",
    "Juushimatsu",
    "Todomatsu",
  };
  List<FukidashiType> showItemFukidashiList = new List<FukidashiType>();
  GameObject showingFukidashi;

  void Start () {
    // The JSON must be a top-level array; each element is handed to FukidashiType as-is.
    var jsonFukidashi = Json.Deserialize(clotheFukidashiJson.text) as IList;
    foreach(object value in jsonFukidashi){
      FukidashiType fukidashi = new FukidashiType(value);
      FUKIDASHIS.Add(fukidashi);
    }
  }

  public void SelectClotheFukidashi(ItemType clothe){
    foreach(FukidashiType fukidashi in FUKIDASHIS){
      // The first entry matching both the selected character and the clothing's Japanese name
      // wins; with no match the comment is left unchanged.
      if(fukidashi.Target==MainSceneController.SelectedCharacter && fukidashi.Clothe==clothe.nameJP){
        MainSceneController.ShowingNeet.MyNeetModel.type.SetFukidashiComent(fukidashi.Message);
        break;
      }
    }
  }

  public void ShowFukidashi(Transform parent, string message){
    if(showingFukidashi!=null){
      CloseShowingFukidashi();
    }
    Linker.Get<AudioPlayerConsole>().PlayFukidashiSE();
    // Moving the parent to last sibling makes it draw above its UI siblings, so the bubble is not
    // hidden.
    parent.SetAsLastSibling();

    var fukidashi = Linker.Get<CloneObjectCreater>()
      .Create(SelectFukidashiPrefab(), parent)
      .GetComponent<FukidashiUI>();

    fukidashi.init(new FukidashiModel(), message);
    showingFukidashi = fukidashi.gameObject;
    showingFukidashi.transform.localPosition = SelectShowPos();

    fukidashi.MyFukidashiModel.OnClose()
        .Subscribe(_=>{
            showingFukidashi = null;
            Destroy(fukidashi.gameObject);
          })
      .AddTo(fukidashi);
  }

  /// <summary>
  /// Keeps the same pose-tag groups as SelectFukidashiPrefab. For example, a name like "x_p05"
  /// gives sleepPos, and a name with no known tag gives Vector3.zero.
  /// </summary>
  private Vector3 SelectShowPos(){
    var sprName = MainSceneController.ShowingNeet.NeetSpriteName;
    // IndexOf > 0 requires the tag to follow at least one character, so a name starting with
    // "_p04" does not count as sitting.
    if(sprName.IndexOf("_p04")>0 || sprName.IndexOf("_p03")>0){
      return sitPos;
    }else if(sprName.IndexOf("_p01")>0 || sprName.IndexOf("_p02")>0 || sprName.IndexOf("_p09")>0 || sprName.IndexOf("_p10")>0 || sprName.IndexOf("_p11")>0){
      return standPos;
    }else if(sprName.IndexOf("_p05")>0){
      return sleepPos;
    }
    return Vector3.zero;    //特殊kジャージなど
  }
  private GameObject SelectFukidashiPrefab(){
    var sprName = MainSceneController.ShowingNeet.NeetSpriteName;
    //立ち状態後方
    if(sprName.IndexOf("_p04")>0 || sprName.IndexOf("_p03")>0){
      return sitFukidashiPrefab;
    }
    //立ち状態
    else if(sprName.IndexOf("_p01")>0 || sprName.IndexOf("_p02")>0 || sprName.IndexOf("_p09")>0 || sprName.IndexOf("_p10")>0 || sprName.IndexOf("_p11")>0){
      return standFukidashiPrefab;
    }
    //寝る
    else if(sprName.IndexOf("_p05")>0){
      return sleepFukidashiPrefab;
    }
    //特殊？ジャージ
    return standFukidashiPrefab;
  }

  public void CloseShowingFukidashi(){
    if(showingFukidashi==null){
      return;
    }
    var fukidashi = showingFukidashi.GetComponent<FukidashiUI>();
    // Closing through the model lets the OnClose subscription in ShowFukidashi do the cleanup.
    fukidashi.MyFukidashiModel.CloseFukidashi();
  }
}//class
