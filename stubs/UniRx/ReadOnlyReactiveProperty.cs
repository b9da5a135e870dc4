// Stand-in for UniRx's ReadOnlyReactiveProperty<T>
using System;
using System.Collections.Generic;

namespace UniRx
{
	// Subscribes to its source at once. Emits its value (if it has one) to each new subscriber, then what
	// the source sends (equal values dropped unless sequential); passes on the source's end. Dispose
	// leaves the source.
	public class ReadOnlyReactiveProperty<T> : IObservable<T>, IDisposable
	{
		readonly IDisposable sourceSubscription;
		T value;
		bool hasValue;
		readonly bool distinct;
		readonly Subject<T> subject = new Subject<T>();

		public ReadOnlyReactiveProperty(IObservable<T> source, bool distinctUntilChanged = true)
		{
			distinct = distinctUntilChanged;
			sourceSubscription = source.Subscribe(Set, subject.OnError, subject.OnCompleted);
		}

		public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue) : this(source.StartWith(initialValue)) { }

		void Set(T x)
		{
			if (distinct && hasValue && EqualityComparer<T>.Default.Equals(value, x)) return;
			value = x;
			hasValue = true;
			subject.OnNext(x);
		}

		public T Value { get { return value; } }

		public bool HasValue { get { return hasValue; } }

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (hasValue) observer.OnNext(value);
			return subject.Subscribe(observer);
		}

		public void Dispose() { sourceSubscription.Dispose(); }

		public override string ToString() { return value == null ? "(null)" : value.ToString(); }
	}
}
