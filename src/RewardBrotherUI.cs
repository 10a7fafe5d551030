/*
 * Shows a reward character sprite chosen from the currently selected character, slides it into
 * place and reports taps. init stores the model, picks the sprite, doubles the scale and records
 * the sibling index of the rooms controller's brotherBox. For one pose of the showing character it
 * also raises that box to the last sibling, and OnDestroy restores the recorded index.
 * SelectRewardBrother maps each of six names to the next one in a fixed cycle, falling back to the
 * first list entry.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using System.Collections.Generic;

public class RewardBrotherUI : MonoBehaviour {

	[SerializeField] private List<Sprite> brothers = new List<Sprite>();
	[SerializeField] private List<Sprite> books = new List<Sprite>();
	[SerializeField] private Image brother;
	[SerializeField] private Image magazine;
	[SerializeField] private GameObject button;

	private RewardBrotherModel myModel;
	private Subject<Unit> onClicked = null;
	/// <summary>
	/// Captured in init before any reordering, so OnDestroy can put brotherBox back where it was.
	/// </summary>
	private int depthIndex;

	public RewardBrotherModel MyBrother{
		get{
			return this.myModel;
		}
	}

	public GameObject Button{
		get{
			return this.button;
		}
	}

	/// <summary>
	/// The subject is created lazily, so OnClick only notifies once something has subscribed.
	/// </summary>
	public IObservable<Unit> OnClicked(){
		return this.onClicked ?? (this.onClicked = new Subject<Unit>());
	}

	public void init(RewardBrotherModel model){
		this.myModel = model;
		string neetName = MainSceneController.SelectedCharacter;
		this.brother.sprite = this.SelectRewardBrother(neetName);
		this.brother.SetNativeSize();
		this.gameObject.transform.localScale = Vector3.one * 2f;
		this.depthIndex = Linker.Get<RoomsController>().brotherBox.GetSiblingIndex();
		// Only when the showing sprite's name contains this pose string is brotherBox moved to the
		// last sibling, so it draws above its siblings.
		if(MainSceneController.ShowingNeet.gameObject.GetComponent<Image>().sprite.name.IndexOf("juushimatsu_p02") != -1){
			Linker.Get<RoomsController>().brotherBox.SetAsLastSibling();
		}
		this.ShowTweenAnimation();
	}

	/// <summary>
	/// Each name maps to the next in a cycle of six, and the sixth wraps to the first; if the
	/// wanted sprite is absent or the name is unknown, brothers[0] is returned, and an empty list
	/// throws there.
	/// </summary>
	private Sprite SelectRewardBrother(string showingNeetName){
		//1匹目はカラ松
		Sprite searchedBrother = brothers[0];
		if(showingNeetName == "Osomatsu"){
			foreach(Sprite brother in this.brothers){
				if(brother.name == "Karamatsu"){
					searchedBrother = brother;
					break;
				}
			}
			return searchedBrother;
		}else if(showingNeetName == "Karamatsu"){
			foreach(Sprite brother in this.brothers){
				if(brother.name == "Choromatsu"){
					searchedBrother = brother;
					break;
				}
			}
			return searchedBrother;
		}else if(showingNeetName == "Choromatsu"){
			foreach(Sprite brother in this.brothers){
				if(brother.name == "Ichimatsu"){
					searchedBrother = brother;
					break;
				}
			}
			return searchedBrother;
		}else if(showingNeetName == "Ichimatsu"){
			foreach(Sprite brother in this.brothers){
				if(brother.name == "Juushimatsu"){
					searchedBrother = brother;
					break;
				}
			}
			return searchedBrother;
		}else if(showingNeetName == "Juushimatsu"){
			foreach(Sprite brother in this.brothers){
				if(brother.name == "Todomatsu"){
					searchedBrother = brother;
					break;
				}
			}
			return searchedBrother;
		}else if(showingNeetName == "Todomatsu"){
			foreach(Sprite brother in this.brothers){
				if(brother.name == "Osomatsu"){
					searchedBrother = brother;
					break;
				}
			}
			return searchedBrother;
		}
		return searchedBrother;
	}

	public void OnClick(){
		Debug.Log("リワード兄弟タップ");
		if(this.onClicked != null){
			this.onClicked.OnNext(Unit.Default);
		}
	}

	private void ShowTweenAnimation(){
		TweenAnimationConsole tween = this.GetComponent<TweenAnimationConsole>();
		tween.TargetObject = this.gameObject;
		// Slides this object to (360, -500) over 0.5 s.
		tween.TargetPos = new Vector3(360f , -500f , 0.0f);
		tween.Time = 0.5f;
		tween.PlayMoveAnimation(true);
	}

	void OnDestroy(){
		// Restoring is skipped when Linker returns no rooms controller.
		if(Linker.Get<RoomsController>() != null){
			Linker.Get<RoomsController>().brotherBox.SetSiblingIndex(this.depthIndex);
		}
		this.myModel = null;
	}
	
}
