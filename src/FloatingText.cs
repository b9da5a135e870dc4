using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FloatingText : MonoBehaviour {

	public Text target;
	IDisposable hideTimer;
	
	public void FloatText(string text)
	{
		target.text = text;

		// Each call restarts the two-second timer, so an earlier timer never hides a newer message.
		if (hideTimer != null) hideTimer.Dispose();
		hideTimer = Observable.Timer (TimeSpan.FromSeconds (2))
			.Subscribe(_ => {
				gameObject.SetActive(false);
			}).AddTo(this);
		// The object is activated after the hide timer is scheduled.
		gameObject.SetActive(true);
	}
}
