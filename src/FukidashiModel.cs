/*
 * Emits a close signal to subscribers; OnClose must be called before CloseFukidashi, which pushes
 * to the subject it creates.
 */
using UnityEngine;
using UniRx;
using System;

public class FukidashiModel {
	
	private Subject<Unit> onClose;

	public FukidashiModel() {
	}

	public IObservable<Unit> OnClose() {
		return onClose = onClose ?? new Subject<Unit>();
	}

	public void CloseFukidashi() {
		onClose.OnNext(Unit.Default);	
	}


}
