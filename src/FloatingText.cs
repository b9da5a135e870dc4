using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FloatingText : MonoBehaviour {

	public Text target;
	
	public void FloatText(string text)
	{
		target.text = text;

		// Each call starts its own two-second timer, so an earlier timer can hide a newer message.
		Observable.Timer (TimeSpan.FromSeconds (2))
			.Subscribe(_ => {
				gameObject.SetActive(false);
			}).AddTo(this);
		// The object is activated after the hide timer is scheduled.
		gameObject.SetActive(true);
	}
}
