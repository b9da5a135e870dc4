// Stand-in for DOTween (DG.Tweening): DOTween.To moves a value linearly to its end value over the tween's duration as frames
// advance (Time.deltaTime), then calls OnComplete. (src imports the namespace; no tween call is in the first commit.)
using System;
using UnityEngine;

namespace DG.Tweening
{
	public class Tween
	{
		internal Action<float> step;
		internal Action onComplete;
		internal float duration, elapsed;
		bool killed;

		public Tween OnComplete(Action action) { onComplete = action; return this; }
		public void Kill(bool complete = false) { if (complete && !killed) { step(1f); if (onComplete != null) onComplete(); } Stop(); }

		internal void Start() { PlayerLoop.Updated += Tick; }
		void Stop() { killed = true; PlayerLoop.Updated -= Tick; }

		void Tick()
		{
			elapsed += Time.deltaTime;
			var t = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
			step(t);
			if (t >= 1f) { Stop(); if (onComplete != null) onComplete(); }
		}
	}

	public static class DOTween
	{
		public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			var start = getter();
			var tween = new Tween { duration = duration, step = t => setter(start + (endValue - start) * t) };
			tween.Start();
			return tween;
		}
	}
}
