// Stand-in for UniRx's DisposableExtensions.AddTo
using System;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	public static class DisposableExtensions
	{
		// Disposed when the GameObject is destroyed.
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			ObservableDestroyTrigger.Of(gameObject).Add(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable { return disposable.AddTo(component.gameObject); }
	}
}
