// Stand-in for UniRx.Triggers (Rx operators handed to System.Reactive): trigger components raise streams from Unity messages
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		// Streams live outside the components, so a cloned trigger starts with none.
		static readonly ConditionalWeakTable<MonoBehaviour, object> streams = new ConditionalWeakTable<MonoBehaviour, object>();

		internal static Subject<T> Stream<T>(MonoBehaviour trigger) { return (Subject<T>)streams.GetValue(trigger, _ => new Subject<T>()); }

		internal static void Raise<T>(MonoBehaviour trigger, T value)
		{
			object s;
			if (streams.TryGetValue(trigger, out s)) ((Subject<T>)s).OnNext(value);
		}

		internal static T Trigger<T>(GameObject gameObject) where T : MonoBehaviour, new()
		{
			var t = gameObject.GetComponent<T>();
			return t != null ? t : gameObject.AddComponent<T>();
		}

		public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject) { return Stream<Unit>(Trigger<ObservableEnableTrigger>(gameObject)); }

		public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) { return Stream<Unit>(Trigger<ObservableDisableTrigger>(gameObject)); }

		public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) { return Stream<PointerEventData>(Trigger<ObservablePointerDownTrigger>(component.gameObject)); }

		public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) { return Stream<PointerEventData>(Trigger<ObservablePointerUpTrigger>(component.gameObject)); }
	}

	public class ObservableEnableTrigger : MonoBehaviour
	{
		void OnEnable() { ObservableTriggerExtensions.Raise(this, Unit.Default); }
	}

	public class ObservableDisableTrigger : MonoBehaviour
	{
		void OnDisable() { ObservableTriggerExtensions.Raise(this, Unit.Default); }
	}

	public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
	{
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { ObservableTriggerExtensions.Raise(this, eventData); }
	}

	public class ObservablePointerUpTrigger : MonoBehaviour, IPointerUpHandler
	{
		void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { ObservableTriggerExtensions.Raise(this, eventData); }
	}

	public class ObservableDestroyTrigger : MonoBehaviour
	{
		bool destroyed;

		internal static ObservableDestroyTrigger Of(GameObject gameObject) { return ObservableTriggerExtensions.Trigger<ObservableDestroyTrigger>(gameObject); }

		internal IObservable<Unit> OnDestroyAsObservable()
		{
			return Observable.Defer(() => destroyed ? Observable.Return(Unit.Default) : ObservableTriggerExtensions.Stream<Unit>(this));
		}

		internal void Add(IDisposable disposable)
		{
			if (destroyed) disposable.Dispose();
			else ObservableTriggerExtensions.Stream<Unit>(this).Subscribe(_ => disposable.Dispose());
		}

		void OnDestroy()
		{
			destroyed = true;
			var s = ObservableTriggerExtensions.Stream<Unit>(this);
			s.OnNext(Unit.Default);
			s.OnCompleted();
		}
	}
}
