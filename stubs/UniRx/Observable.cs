// Stand-in for UniRx's Observable (Rx operators handed to System.Reactive); time operators run on the frame-loop scheduler
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class Observable
	{
		static IScheduler Frames { get { return FrameLoop.Scheduler; } }

		// Creation

		public static IObservable<T> Return<T>(T value) { return Rx.Return(value, ImmediateScheduler.Instance); }

		public static IObservable<T> Empty<T>() { return Rx.Empty<T>(ImmediateScheduler.Instance); }

		public static IObservable<T> Never<T>() { return Rx.Never<T>(); }

		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) { return Rx.Create(subscribe); }

		public static IObservable<T> Defer<T>(Func<IObservable<T>> factory) { return Rx.Defer(factory); }

		public static IObservable<TArgs> FromEvent<TDelegate, TArgs>(Func<Action<TArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
		{
			return Rx.FromEvent(conversion, addHandler, removeHandler, ImmediateScheduler.Instance);
		}

		public static IObservable<Unit> FromEvent<TDelegate>(Func<Action, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
		{
			return FromEvent<TDelegate, Unit>(h => conversion(() => h(Unit.Default)), addHandler, removeHandler);
		}

		// Time (virtual clock = Time.time, advanced by the frame loop)

		public static IObservable<long> Interval(TimeSpan period) { return Rx.Interval(period, Frames); }

		public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, Frames); }

		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Delay(source, dueTime, Frames); }

		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Timeout(source, dueTime, Frames); }

		public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Throttle(source, dueTime, Frames); }

		// Passes a value, then drops values until dueTime has passed.
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Rx.Defer(() => {
				DateTimeOffset? open = null;
				return Rx.Where(source, _ => {
					var now = Frames.Now;
					if (open.HasValue && now < open.Value) return false;
					open = now + dueTime;
					return true;
				});
			});
		}

		// Frames (PlayerLoop.Updated); counted from the frame after the one in which they are subscribed

		public static IObservable<long> EveryUpdate() { return IntervalFrame(1); }

		/// <summary>
		/// frameCountType is ignored and every count uses PlayerLoop frames, while UniRx can also
		/// count FixedUpdate or end-of-frame ticks.
		/// </summary>
		public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Rx.Create<long>(o => {
				long count = 0;
				int next = UnityEngine.Time.frameCount + intervalFrameCount;
				return FrameLoop.OnFrame(() => {
					if (UnityEngine.Time.frameCount < next) return;
					next += intervalFrameCount;
					o.OnNext(count++);
				});
			});
		}

		/// <summary>
		/// frameCountType is ignored here as well, so the value always comes one PlayerLoop frame
		/// later.
		/// </summary>
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
		{
			return Rx.Create<Unit>(o => FrameLoop.AfterFrames(1, () => { o.OnNext(Unit.Default); o.OnCompleted(); }));
		}

		/// <summary>
		/// There is no frameCountType parameter here, unlike UniRx's DelayFrame, so the delay is
		/// always counted in PlayerLoop frames.
		/// </summary>
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
		{
			return Rx.Create<T>(o => {
				var pending = new System.Reactive.Disposables.CompositeDisposable();
				Action<Action> later = a => {
					IDisposable d = null;
					d = FrameLoop.AfterFrames(frameCount, () => { pending.Remove(d); a(); });
					pending.Add(d);
				};
				pending.Add(source.Subscribe(x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted)));
				return pending;
			});
		}

		// Sends the latest value once frameCount frames pass without a new one.
		public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount)
		{
			// There is no frameCountType parameter here, unlike UniRx's ThrottleFrame, so the
			// quiet period is always counted in PlayerLoop frames.
			return Rx.Create<T>(o => {
				var timer = new SerialDisposable();
				bool has = false;
				T last = default(T);
				var sub = source.Subscribe(
					x => {
						has = true;
						last = x;
						timer.Disposable = FrameLoop.AfterFrames(frameCount, () => { has = false; o.OnNext(last); });
					},
					e => { timer.Dispose(); o.OnError(e); },
					() => { timer.Dispose(); if (has) o.OnNext(last); o.OnCompleted(); });
				return new CompositeDisposable(sub, timer);
			});
		}

		// Ends (completes) when the GameObject is destroyed.
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, UnityEngine.GameObject target)
		{
			return Rx.TakeUntil(source, Triggers.ObservableDestroyTrigger.Of(target).OnDestroyAsObservable());
		}

		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, UnityEngine.Component target) { return source.TakeUntilDestroy(target.gameObject); }

		// Ends (completes) when the component's GameObject is disabled.
		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, UnityEngine.Component target) { return Rx.TakeUntil(source, Triggers.ObservableTriggerExtensions.OnDisableAsObservable(target.gameObject)); }

		public static IObservable<bool> EveryApplicationPause() { return Rx.Create<bool>(o => FrameLoop.OnPause(o.OnNext)); }

		// Everything runs on the frame-loop thread already.
		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) { return source; }

		// Subscribe

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return System.ObservableExtensions.Subscribe(source, onNext); }

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return System.ObservableExtensions.Subscribe(source, onNext, onError); }

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) { return System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted); }

		// Operators

		public static IObservable<T> AsObservable<T>(this IObservable<T> source) { return Rx.AsObservable(source); }

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) { return Rx.Select(source, selector); }

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector) { return Rx.Select(source, selector); }

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }

		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) { return Rx.SelectMany(source, selector); }

		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector) { return Rx.SelectMany(source, selector); }

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }

		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) { return Rx.DistinctUntilChanged(source); }

		public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) { return Rx.DistinctUntilChanged(source, keySelector); }

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count) { return Rx.Skip(source, count); }

		public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }

		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.TakeWhile(source, predicate); }

		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) { return Rx.TakeUntil(source, other); }

		public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) { return Rx.StartWith(source, ImmediateScheduler.Instance, value); }

		public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) { return Rx.Switch(sources); }

		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) { return Rx.Merge(sources); }

		public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) { return Rx.Merge(sources); }

		public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) { return Rx.Merge(sources); }

		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
		{
			var all = new IObservable<T>[seconds.Length + 1];
			all[0] = first;
			seconds.CopyTo(all, 1);
			return Rx.Merge(all);
		}

		public static IObservable<T> Concat<T>(params IObservable<T>[] sources) { return Rx.Concat(sources); }

		public static IObservable<T> Concat<T>(this IObservable<T> first, IObservable<T> second) { return Rx.Concat(first, second); }

		public static IObservable<TR> CombineLatest<T1, T2, TR>(this IObservable<T1> first, IObservable<T2> second, Func<T1, T2, TR> selector) { return Rx.CombineLatest(first, second, selector); }

		public static IObservable<TR> CombineLatest<T1, T2, T3, TR>(this IObservable<T1> first, IObservable<T2> second, IObservable<T3> third, Func<T1, T2, T3, TR> selector) { return Rx.CombineLatest(first, second, third, selector); }

		// Waits for every source to complete, then sends their last values (no sources: an empty array).
		public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources)
		{
			return Rx.Defer(() => {
				var all = new List<IObservable<T>>(sources);
				return all.Count == 0 ? Rx.Return(new T[0]) : System.Reactive.Linq.ObservableEx.ForkJoin(all);
			});
		}

		public static IObservable<T> Repeat<T>(this IObservable<T> source) { return Rx.Repeat(source); }

		// UniRx's Last is an operator: sends the source's last value when it completes.
		public static IObservable<T> Last<T>(this IObservable<T> source) { return Rx.LastAsync(source); }

		public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) { return Rx.ToObservable(source, ImmediateScheduler.Instance); }

		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception
		{
			return Rx.Catch(source, errorHandler);
		}

		public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
		{
			return Rx.Catch(source, (TException e) => {
				errorAction(e);
				return Rx.Empty<T>();
			});
		}
	}
}
