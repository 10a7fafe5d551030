/*
 * Creates a cube, logs "cube" from its update stream sampled every 30 frames, and destroys the
 * cube after 3 seconds.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UniRx.Triggers;

namespace UniRx.Examples
{
    public class Sample02_ObservableTriggers : MonoBehaviour
    {
		void Start()
		{
			var cube = GameObject.CreatePrimitive (PrimitiveType.Cube);

			// Triggerにはほかに、CollisionやCollision2D等が用意されています. 
			// UpdateイベントをもとにしたReactiveExtension.
			cube.AddComponent<ObservableUpdateTrigger>()
				.UpdateAsObservable()
				// 30フレームに1度の処理にしています. 
				.SampleFrame (30, FrameCountType.Update)
				.Subscribe (x => { Debug.Log ("cube"); }, () => {
				// Runs when the trigger completes its stream as the cube is destroyed.
				Debug.Log ("destroy");
			});

			// 3秒後に破棄する
			GameObject.Destroy (cube, 3);
		}
    }
}
