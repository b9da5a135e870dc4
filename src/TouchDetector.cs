/*
 * Emits true once for each frame in which mouse button 0 goes down.
 */
using System;
using UniRx;
using UnityEngine;

public class TouchDetector {
	public IObservable<bool> ScreenTouched = Observable.EveryUpdate().Where(_ => Input.GetMouseButtonDown(0)).Select(_ => true);
}
