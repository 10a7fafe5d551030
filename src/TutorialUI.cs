/*
 * Pages through a tutorial by sliding moveObject and showing one page-point indicator at a time.
 * After a one-second delay, every screen touch advances one page. The isMoving flag blocks new
 * moves until the tween reports OnMoved, and OnClickClose raises the close event and plays a
 * sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UniRx;

public class TutorialUI : MonoBehaviour {

	[SerializeField] private GameObject moveObject;
	[SerializeField] private List<GameObject> PagePoints = new List<GameObject>();
	[SerializeField] private GameObject arrow;
	[SerializeField] private float moveDistance;
	private bool isMoving;
	/// <summary>
	/// Starts at 0, so the first point is shown; an empty list throws in Start.
	/// </summary>
	private int showingPointNumber;
	private Subject<Unit> onClose = null;
	public IObservable<Unit> OnClose(){
		return this.onClose ?? (this.onClose = new Subject<Unit>());
	}

	IEnumerator Start () {

		foreach(GameObject point in this.PagePoints){
			point.SetActive(false);
		}
		this.PagePoints[this.showingPointNumber].SetActive(true);

		// Touches in the first second are ignored because the subscription is made after this
		// wait.
		yield return new WaitForSeconds(1.0f);
		Linker.Get<TouchScreenListener>().OnTouch()
			.Subscribe(_ => {
				// Touches always pass -1, so they only move forward through the pages.
				this.MovePage(-1f);
			})
				.AddTo(this.gameObject);
	}

	private void MovePage(float distance){
		if(this.isMoving){
			return;
		}
		this.isMoving = true;
		if(distance < 0){
			//右に行きたいので引数-1を渡してる
			this.MoveToLeft();
		}else{
			this.MoveToRight();
		}

		return;
	}

	private void MoveToLeft(){
		// At the last page the flag is reset and nothing moves; e.g. with 3 points at index 2, 3 >
		// 2 returns.
		if(this.showingPointNumber + 1 > this.PagePoints.Count - 1){
			this.isMoving = false;
			return;
		}
		Linker.Get<AudioPlayerConsole>().PlayScrollSE();
		this.PagePoints[this.showingPointNumber].SetActive(false);
		this.showingPointNumber = this.showingPointNumber + 1;
		this.PagePoints[this.showingPointNumber].SetActive(true);
		TweenAnimationConsole tweenCreator = Linker.Get<TweenAnimationConsole>();
		tweenCreator.TargetObject = this.moveObject;
		// Shifts left by moveDistance from the current local position, using the
		// TweenAnimationConsole that Linker returns.
		tweenCreator.TargetPos = new Vector3(this.moveObject.transform.localPosition.x - this.moveDistance, this.moveObject.transform.localPosition.y, 0.0f);
		tweenCreator.Time = 0.2f;
		TweenMove tweenMove = tweenCreator.PlayMoveAnimation(false);
		tweenMove.OnMoved()
			.Subscribe( _ => {
				this.isMoving = false;
				//最後のページだったらアローを元に戻す
				if(this.showingPointNumber == this.PagePoints.Count - 1){
					// Hides the arrow once the last page has been reached.
					this.arrow.SetActive(false);
				}
			})
				.AddTo(this);
	}

	private void MoveToRight(){
		// Mirrors MoveToLeft, with index 0 as the stop.
		if(this.showingPointNumber - 1 < 0){
			this.isMoving = false;
			return;
		}
		Linker.Get<AudioPlayerConsole>().PlayScrollSE();
		this.PagePoints[this.showingPointNumber].SetActive(false);
		this.showingPointNumber = this.showingPointNumber - 1;
		this.PagePoints[this.showingPointNumber].SetActive(true);
		TweenAnimationConsole tweenCreator = Linker.Get<TweenAnimationConsole>();
		tweenCreator.TargetObject = this.moveObject;
		tweenCreator.TargetPos = new Vector3(this.moveObject.transform.localPosition.x + this.moveDistance, this.moveObject.transform.localPosition.y, 0.0f);
		tweenCreator.Time = 0.2f;
		TweenMove tweenMove = tweenCreator.PlayMoveAnimation(false);
		tweenMove.OnMoved()
			.Subscribe( _ => {
				this.isMoving = false;
			})
				.AddTo(this);
	}

	public void OnClickClose(){
		if(this.onClose != null){
			this.onClose.OnNext(Unit.Default);
		}
		Linker.Get<AudioPlayerConsole>().PlayCloseSE();
	}
}
