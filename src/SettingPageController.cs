/*
 * Runs a settings page whose main buttons open an audio panel, character select, help mail, the
 * tutorial or an app list, while the audio panel toggles BGM and SE through AudioPlayerConsole.
 * After each toggle the on/off icons are redrawn from StatusDataRecorder, and closing is signalled
 * through OnClose.
 */
using UnityEngine;
using UniRx;
using System;

public class SettingPageController : MonoBehaviour {

	[SerializeField]
	private GameObject bgmSetting;
	[SerializeField]
	private GameObject mainButtons;
	[SerializeField]
	private GameObject closeSettingPageButton;
	[SerializeField]
	private GameObject bgmOnButton;
	[SerializeField]
	private GameObject bgmOffButton;
	[SerializeField]
	private GameObject seOnButton;
	[SerializeField]
	private GameObject seOffButton;
	[SerializeField]
	private OpenUrl openUrl;

	private Subject<Unit> onClose;

	#region Unity lifecycle
	void Start(){
		UpdateAudioSettingPageUI ();

	}
	#endregion

	public IObservable<Unit> OnClose(){
		return onClose ?? (onClose = new Subject<Unit> ());
	}

	public void OnClickAudioSettingPage(bool Open){
		if(Open){
			Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();
			this.mainButtons.SetActive (false);
		} else {
			Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
			this.mainButtons.SetActive (true);
		}

		// The audio panel and the main buttons always end in opposite states.
		this.bgmSetting.SetActive (Open);
	}

	public void OnClickSelectCharacterButton(){
		PlayButtonSE ();
		Linker.Get<RoomsController> ().ReturnCharacterSelectPage ();
	}

	public void OnClickHelpButton(){
		PlayButtonSE ();
		OpenMailer.OpenMail ();
	}

	public void OnClickTutorialButton(){
		PlayButtonSE ();
		Linker.Get<MainSceneController> ().CreateTutorial ();
	}

	public void OnClickAudioSetting(bool bgmtype){
		// BGM plays the scroll sound before toggling; SE is toggled first and then plays its
		// settings sound.
		if (bgmtype) {
			Linker.Get<AudioPlayerConsole> ().PlayScrollSE ();
			Linker.Get<AudioPlayerConsole> ().OnClickSetBgm ();
		} else {
			Linker.Get<AudioPlayerConsole> ().OnClickSetSE ();
			Linker.Get<AudioPlayerConsole> ().PlayAudioSettingPageSE ();
		}

		//UIの更新
		UpdateAudioSettingPageUI ();
	}

	public void OnClickAppList(){
		Debug.Log ("show app list");
		PlayButtonSE ();
		this.openUrl.OpenTargetUrl();
	}

	public void CloseSettingPage(){
		PlayButtonSE (true);
		// Emits on the field directly, so OnClose must have been called first;
		// CloseOnChangeCharacter does the same without a sound.
		this.onClose.OnNext (Unit.Default);
	}

	public void CloseOnChangeCharacter(){
		this.onClose.OnNext (Unit.Default);
	}

	private void UpdateAudioSettingPageUI(){

		// Each on/off pair below ends with exactly one button active, matching the stored BGMOff
		// and SEOff flags.
		var statusDataRecorder = GameModel.Get<StatusDataRecorder> ();

		//BGMアイコンの管理

		if (statusDataRecorder.BGMOff) {
			this.bgmOffButton.SetActive (true);
			this.bgmOnButton.SetActive (false);
		} else {
			this.bgmOnButton.SetActive (true);
			this.bgmOffButton.SetActive (false);
		}

		if (statusDataRecorder.SEOff) {
			this.seOffButton.SetActive (true);
			this.seOnButton.SetActive (false);
		} else {
			this.seOnButton.SetActive (true);
			this.seOffButton.SetActive (false);
		}

	}

	private void PlayButtonSE(bool isClose = false){
		if (isClose) {
			Linker.Get<AudioPlayerConsole> ().PlayCloseSE ();
		} else {
			Linker.Get<AudioPlayerConsole> ().PlayButtonSE ();
		}
	}

}
