using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// One entry of the work list: the work's name and icon, and a lock cover while it is not open.
/// Its button runs the work (or offers the unlock) through WorksController.RunSelectedWork.
/// </summary>
public class WorkUI : MonoBehaviour {

	[SerializeField] private Text workName;
	[SerializeField] private Image workIcon;
	// 未開放のときだけ表示する
	[SerializeField] private GameObject lockCover;

	private WorkModel myWork;

	public WorkModel MyWork {
		get {
			return myWork;
		}
	}

	public void init(WorkModel model) {
		myWork = model;
		model.workUI = this;

		workName.text = model.WorkType.FetchWorkName();
		// アイコンは確認ダイアログと同じ場所から読む
		workIcon.sprite = Resources.Load<Sprite>("WorkIcons/" + model.WorkType.FetchWorkItem());
		UpdateLock();
	}

	private void UpdateLock() {
		lockCover.SetActive(!myWork.IsUnLocked);
		workIcon.color = myWork.IsUnLocked ? Color.white : Color.gray;
	}

	// 開放された時の演出
	public void ShowUnlockedAnimation() {
		UpdateLock();

		TweenAnimationConsole tween = Linker.Get<TweenConsoleCreater>().Add(this.gameObject);
		tween.TargetObject = this.gameObject;
		tween.Time = 0.2f;
		tween.ScaleMultiple = 1.2f;
		tween.PlayScaleAnimation(false);

		// 一度大きくしてから元に戻す
		System.IDisposable scaled = null;
		scaled = tween.OnScaleChanged()
			.Subscribe(_ => {
				scaled.Dispose();
				tween.ScaleMultiple = 1f;
				tween.PlayScaleAnimation(false);
			})
			.AddTo(this.gameObject);
	}

	// ボタンから呼ぶ
	public void OnClick() {
		Linker.Get<WorksController>().RunSelectedWork(myWork);
	}
}
