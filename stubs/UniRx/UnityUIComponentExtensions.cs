// Stand-in for UniRx's UnityUIComponentExtensions
using System;
using System.Reactive.Disposables;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return Observable.Create<Unit>(o => {
				UnityAction h = () => o.OnNext(Unit.Default);
				button.onClick.AddListener(h);
				return Disposable.Create(() => button.onClick.RemoveListener(h));
			});
		}

		public static IDisposable SubscribeToText(this IObservable<string> source, Text text) { return source.Subscribe(x => text.text = x); }

		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text) { return source.Subscribe(x => text.text = x.ToString()); }

		public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable) { return source.Subscribe(x => selectable.interactable = x); }
	}
}
