// Stand-in for UniRx's Subject<T>
using System;
using System.Reactive.Disposables;

namespace UniRx
{
	/// <summary>
	/// Unlike UniRx's Subject, this one has no Dispose and no HasObservers.
	/// </summary>
	public sealed class Subject<T> : IObservable<T>, IObserver<T>
	{
		IObserver<T>[] observers = new IObserver<T>[0];
		bool stopped;
		Exception error;

		public void OnNext(T value)
		{
			if (stopped) return;
			foreach (var o in observers) o.OnNext(value);
		}

		public void OnError(Exception e)
		{
			if (stopped) return;
			stopped = true;
			error = e;
			var os = observers;
			observers = new IObserver<T>[0];
			foreach (var o in os) o.OnError(e);
		}

		public void OnCompleted()
		{
			if (stopped) return;
			stopped = true;
			var os = observers;
			observers = new IObserver<T>[0];
			foreach (var o in os) o.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (stopped) {
				if (error != null) observer.OnError(error); else observer.OnCompleted();
				return Disposable.Empty;
			}
			var added = new IObserver<T>[observers.Length + 1];
			observers.CopyTo(added, 0);
			added[observers.Length] = observer;
			observers = added;
			return Disposable.Create(() => {
				int i = Array.IndexOf(observers, observer);
				if (i < 0) return;
				var left = new IObserver<T>[observers.Length - 1];
				Array.Copy(observers, 0, left, 0, i);
				Array.Copy(observers, i + 1, left, i, left.Length - i);
				observers = left;
			});
		}
	}
}
