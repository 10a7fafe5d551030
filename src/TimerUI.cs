/*
 * Shows a countdown label fed by TimerModel. When tapped while WorksController.canCollectReward is
 * set, it completes the running work and removes itself. Start picks a gray fade or a pulsing
 * complete animation depending on that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class TimerUI : MonoBehaviour {

	[SerializeField] private GameObject timer;
	[SerializeField] private RectTransform rectTransform;
	[SerializeField] private Text timeLabel;
	private TweenAnimationConsole tween;

	void Start () {
		this.tween = this.gameObject.GetComponent<TweenAnimationConsole>();
		this.tween.TargetObject = this.timer;
		this.rectTransform.anchoredPosition3D = new Vector3(15f , -20f , 0f);
		if(WorksController.canCollectReward == false){
			this.PlayEnterAnimation();
		}else{
			this.PlayCompleteAnimation();
		}
		Linker.Get<TimerModel>().RemainingTime()
			.Subscribe(time => {
				// Hours come from TotalHours, so 26 h 5 m 9 s shows "26:05:09"; negative parts
				// show as 00.
				int hour = (int)time.TotalHours < 0 ? 0 : (int)time.TotalHours;
				int minutes = time.Minutes < 0 ? 0 : time.Minutes;
				int seconds = time.Seconds < 0 ? 0 : time.Seconds;
				this.timeLabel.text = string.Format ("{0:d2}:{1:d2}:{2:d2}" , hour, minutes , seconds);
			})
				.AddTo(this.gameObject);
	}

	private void PlayEnterAnimation(){
		this.tween.TargetColor = Color.gray;
		this.tween.Time = 0.5f;
		this.tween.PlayColorAnimation();
	}

	private void PlayOutAnimation(){
		this.Destroy();
	}

	public void PlayCompleteAnimation(){
		Debug.LogWarning("playing complete animation of timer");
		// Existing tweens are cleared first, then a ping-pong scale to 1.1 and a half-transparent
		// color pulse run, each for 0.45 s.
		this.tween.DestoryTweens();
		this.tween.ScaleMultiple = 1.1f;
		this.tween.Time = 0.45f;
		this.tween.PingPong = true;
		this.tween.PlayScaleAnimation(false);
		this.tween.PingPong = true;
		this.tween.Time = 0.45f;
		this.tween.TargetColor = new Color(1f , 1f , 1f , 0.5f);
		this.tween.PlayColorAnimation();
	}

	public void OnClick(){
		Debug.Log("click timer");
		if(WorksController.canCollectReward == false){
			return;
		}
		// The flag is cleared before completing, so a second tap returns early.
		WorksController.canCollectReward = false;
		WorksController.runningWork.Value.CompleteWork(true);
		Linker.Get<MainSceneController>().UpdateStatusUI(false , false);
		Linker.Get<AudioPlayerConsole>().PlayBuySE();
		this.PlayOutAnimation();
	}

	private void Destroy(){
		// Passing the GameObject selects Unity's static Object.Destroy, not this parameterless
		// method.
		Destroy(this.gameObject);
	}
}
