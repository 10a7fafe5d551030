/*
 * Loads the game model in Awake, then asks the scene-change listener to move to the Main scene
 * once Start runs.
 */
using UnityEngine;
using UniRx;
using System;

public class BootSceneController : MonoBehaviour {

	void Awake () {
        GameModel.Load();
	}
	
	void Start () {
        Linker.Get<ChangeSceneListener>().ToNextScene("Main");
    }

    void ShowSplash(){
        Observable.Timer(TimeSpan.FromSeconds(0))
            .Subscribe(_=>{
                Linker.Get<ChangeSceneListener>().ToNextScene("Main");
            })
            .AddTo(this);
    }
}
