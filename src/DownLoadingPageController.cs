/*
 * Shows a randomly chosen loading sprite and mirrors Download.Progress on a bar. When progress
 * equals exactly 1.0, it waits two seconds and then emits OnClose. CloseDownLoadingPage emits it
 * at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DownLoadingPageController : MonoBehaviour {
  [SerializeField] List<Sprite> loadingNeets;
  [SerializeField] Image Image;
  [SerializeField] SliderBarConsole progressBar;
  Subject<Unit> onClose;
  public IObservable<Unit> OnClose(){
    // Created lazily, so both emitting methods rely on OnClose() having been called first.
    return onClose ?? (onClose=new Subject<Unit>());
  }
  void Start () {
    Image.sprite = Linker.Get<LotteryConsole>().Lottery<Sprite>(loadingNeets);
    Image.SetNativeSize();
    Linker.Get<Download>()
      .Progress
      .Subscribe(value=>UpdateProgress(value))
      .AddTo(this);
  }

  void UpdateProgress(float value){
    progressBar.RunStretchX(value);
    if(value==1.0f){
      StartCoroutine("TryClose");
    }
  }
  IEnumerator TryClose(){
    yield return new WaitForSeconds(2.0f);
    onClose.OnNext(Unit.Default);
  }
  public void CloseDownLoadingPage(){
    onClose.OnNext(Unit.Default);
  }
}
