using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's own stream, collection and GameObject helpers.
/// </summary>
public static class RXExt
{
	public static IObservable<bool> And(this IObservable<bool> a, IObservable<bool> b) {
		return a.CombineLatest(b, (x, y) => x && y);
	}

	public static IObservable<bool> Or(this IObservable<bool> a, IObservable<bool> b) {
		return a.CombineLatest(b, (x, y) => x || y);
	}

	/// <summary>
	/// On every value emits the one before it; the first value emits nothing.
	/// </summary>
	public static IObservable<T> Previous<T>(this IObservable<T> source) {
		return Observable.Create<T>(observer => {
			var hasLast = false;
			var last = default(T);
			return source.Subscribe(v => {
				if (hasLast)
					observer.OnNext(last);
				hasLast = true;
				last = v;
			}, observer.OnError, observer.OnCompleted);
		});
	}

	/// <summary>
	/// Folds the latest values of all sources with the reducer (sum, max...), once each has a value;
	/// no sources give default(T) (0 for a count).
	/// </summary>
	public static IObservable<T> CombineLatest<T>(this IEnumerable<IObservable<T>> sources, Func<T, T, T> reducer) {
		var list = sources.ToList();
		if (list.Count == 0)
			return Observable.Return(default(T));
		return list.Aggregate((folded, next) => folded.CombineLatest(next, reducer));
	}

	public static T LastOr<T>(this IEnumerable<T> xs, Func<T> fallback) {
		var found = false;
		var last = default(T);
		foreach (var x in xs) {
			found = true;
			last = x;
		}
		return found ? last : fallback();
	}

	public static T FirstOr<T>(this IEnumerable<T> xs, Func<T> fallback) {
		foreach (var x in xs)
			return x;
		return fallback();
	}

	public static HashSet<T> ToSet<T>(this IEnumerable<T> xs) {
		return new HashSet<T>(xs);
	}

	public static T ToEnumOr<T>(this string name, T fallback) where T : struct {
		T value;
		return Enum.TryParse(name, out value) ? value : fallback;
	}

	public static IDisposable SubscribeToActive(this IObservable<bool> source, GameObject go) {
		return source.Subscribe(active => go.SetActive(active));
	}

	/// <summary>
	/// Like SubscribeToActive, but stops once the GameObject is destroyed.
	/// </summary>
	public static IDisposable SubscribeToActiveUntilNull(this IObservable<bool> source, GameObject go) {
		return source.TakeWhile(_ => go != null).Subscribe(active => go.SetActive(active));
	}

	/// <summary>
	/// Takes the object out of its parent and disables it at once (OnDisable listeners hear it now),
	/// then destroys it.
	/// </summary>
	public static void DestroyAndNotify(this GameObject go) {
		go.transform.SetParent(null);
		go.SetActive(false);
		UnityEngine.Object.Destroy(go);
	}

	public static void DestroyAndNotifyChildren(this GameObject go) {
		foreach (var child in go.Children().ToList())
			child.DestroyAndNotify();
	}

	/// <summary>
	/// Passes source through while enabled is true; re-subscribes (so a property replays) each time it turns true.
	/// </summary>
	public static IObservable<T> EmitWhenEnabled<T>(IObservable<T> source, IObservable<bool> enabled) {
		return enabled.DistinctUntilChanged().Select(on => on ? source : Observable.Never<T>()).Switch();
	}

	public static IObservable<T> WhenEnabled<T>(this IObservable<T> source, GameObject go) {
		var enabled = Observable.Merge(
			Observable.Defer(() => Observable.Return(go.activeInHierarchy)),
			go.OnEnableAsObservable().Select(_ => true),
			go.OnDisableAsObservable().Select(_ => false));
		return EmitWhenEnabled(source, enabled);
	}

	/// <summary>
	/// A press on the button, or a held pointer sliding onto it (the lots collect on a swipe).
	/// </summary>
	public static IObservable<bool> ButtonDownsOrEnters(this Button button) {
		return button.OnPointerDownAsObservable()
			.Merge(button.OnPointerEnterAsObservable().Where(e => e.eligibleForClick))
			.Select(_ => true);
	}

	/// <summary>
	/// While the button is held, emits every frame the curve's value at the seconds held so far.
	/// </summary>
	public static IObservable<long> OnButtonHeldAsObservable(this Button button, AnimationCurve curve) {
		return button.OnPointerDownAsObservable()
			.Select(_ => Time.time)
			.Select(start => Observable.EveryUpdate()
				.Select(__ => (long)curve.Evaluate(Time.time - start))
				.TakeUntil(button.OnPointerUpAsObservable()))
			.Switch();
	}

	/// <summary>
	/// Draws one value with probability weight / total weight.
	/// </summary>
	public static T AllotObject<T>(this List<WeightedObject<T>> weighted) {
		return weighted[allotIndex(weighted)].value;
	}

	/// <summary>
	/// All values in a weighted random order: heavier ones tend to come first.
	/// </summary>
	public static List<T> AllotQueue<T>(this List<WeightedObject<T>> weighted) {
		var rest = new List<WeightedObject<T>>(weighted);
		var queue = new List<T>();
		while (rest.Count > 0) {
			var i = allotIndex(rest);
			queue.Add(rest[i].value);
			rest.RemoveAt(i);
		}
		return queue;
	}

	static int allotIndex<T>(List<WeightedObject<T>> weighted) {
		var roll = UnityEngine.Random.Range(0f, (float)weighted.Sum(w => w.weight));
		for (var i = 0; i < weighted.Count; i++) {
			if (roll < weighted[i].weight)
				return i;
			roll -= (float)weighted[i].weight;
		}
		return weighted.Count - 1;
	}
}
