/*
 * Forwards any screen touch to OnClose subscribers and plays a sound effect, while the button
 * pulses with a ping-pong elastic scale. onClose exists only after OnClose is called, so touches
 * before that are not forwarded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
 
public class TitleSceneController : MonoBehaviour {

    [SerializeField]
    Image button;

    Subject<Unit> onClose;

    void Start (){
        //画面を適当にタップしたらページを次に進める
        Linker.Get<TouchScreenListener>().OnTouch()
        .Subscribe(_ => {
            if (onClose != null) {
                onClose.OnNext(Unit.Default);
            }
            Linker.Get<AudioPlayerConsole>().PlayBuySE();
        }).AddTo(gameObject);

        iTween.ScaleTo(button.gameObject,iTween.Hash(
            "scale", Vector3.one * 1.1f,
            "time", 1f,
            "easeType", "easeOutElastic",
            "loopType",iTween.LoopType.pingPong
        ));
    }

     public IObservable<Unit> OnClose(){
        return onClose ?? (onClose = new Subject<Unit>());
    }
}
