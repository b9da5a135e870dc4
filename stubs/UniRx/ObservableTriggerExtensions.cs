// Stand-in for UniRx.Triggers: trigger components raise streams from Unity messages
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	/// <summary>
	/// Gets or adds a trigger component and hands out its subject; unlike UniRx's triggers, the
	/// enable, disable and pointer streams here never complete when their object is destroyed.
	/// </summary>
	public static class ObservableTriggerExtensions
	{
		internal static T Trigger<T>(GameObject gameObject) where T : MonoBehaviour
		{
			var t = gameObject.GetComponent<T>();
			return t != null ? t : gameObject.AddComponent<T>();
		}

		/// <summary>
		/// UniRx returns an empty stream for a null or destroyed object here, but this stub has no
		/// such check.
		/// </summary>
		public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject) { return Trigger<ObservableEnableTrigger>(gameObject).stream; }

		public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) { return Trigger<ObservableDisableTrigger>(gameObject).stream; }

		public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) { return Trigger<ObservablePointerDownTrigger>(component.gameObject).stream; }

		public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) { return Trigger<ObservablePointerUpTrigger>(component.gameObject).stream; }

		public static IObservable<PointerEventData> OnPointerEnterAsObservable(this Component component) { return Trigger<ObservablePointerEnterTrigger>(component.gameObject).stream; }
	}

	public class ObservableEnableTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> stream = new Subject<Unit>();
		void OnEnable() { stream.OnNext(Unit.Default); }
	}

	public class ObservableDisableTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> stream = new Subject<Unit>();
		void OnDisable() { stream.OnNext(Unit.Default); }
	}

	public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
	{
		internal readonly Subject<PointerEventData> stream = new Subject<PointerEventData>();
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { stream.OnNext(eventData); }
	}

	public class ObservablePointerUpTrigger : MonoBehaviour, IPointerUpHandler
	{
		internal readonly Subject<PointerEventData> stream = new Subject<PointerEventData>();
		void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { stream.OnNext(eventData); }
	}

	public class ObservablePointerEnterTrigger : MonoBehaviour, IPointerEnterHandler
	{
		internal readonly Subject<PointerEventData> stream = new Subject<PointerEventData>();
		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) { stream.OnNext(eventData); }
	}

	public class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly Subject<Unit> stream = new Subject<Unit>();
		bool destroyed;

		internal static ObservableDestroyTrigger Of(GameObject gameObject) { return ObservableTriggerExtensions.Trigger<ObservableDestroyTrigger>(gameObject); }

		internal IObservable<Unit> OnDestroyAsObservable() { return Observable.Defer(() => destroyed ? Observable.Return(Unit.Default) : stream); }

		internal void Add(IDisposable disposable)
		{
			if (destroyed) disposable.Dispose();
			else stream.Subscribe(_ => disposable.Dispose());
		}

		void OnDestroy()
		{
			destroyed = true;
			stream.OnNext(Unit.Default);
			stream.OnCompleted();
		}
	}
}
