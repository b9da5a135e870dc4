// Stand-in for UniRx's ReactiveProperty family
using System;
using System.Collections.Generic;

namespace UniRx
{
	public interface IReactiveProperty<T> : IObservable<T>
	{
		T Value { get; set; }
	}

	// Emits its value to each new subscriber, then every change; equal values are not re-sent.
	// Built from a source that has not emitted yet, it has no value and emits nothing until one arrives.
	[Serializable]
	public class ReactiveProperty<T> : IReactiveProperty<T>
	{
		T value;
		bool hasValue;
		readonly Subject<T> subject = new Subject<T>();

		public ReactiveProperty() : this(default(T)) { }

		public ReactiveProperty(T initialValue) { value = initialValue; hasValue = true; }

		// The unused optional argument lets `new ReactiveProperty<SomeClass>(null)` (AdService) pick the value
		// constructor, as Unity's compiler did, while TutorialRunner still passes a source.
		public ReactiveProperty(IObservable<T> source, bool fromSource = true) { source.Subscribe(x => Value = x, subject.OnError); }

		public T Value
		{
			get { return value; }
			set { if (!hasValue || !EqualityComparer<T>.Default.Equals(this.value, value)) SetValueAndForceNotify(value); }
		}

		public bool HasValue { get { return hasValue; } }

		public void SetValueAndForceNotify(T value)
		{
			this.value = value;
			hasValue = true;
			subject.OnNext(value);
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (hasValue) observer.OnNext(value);
			return subject.Subscribe(observer);
		}

		public override string ToString() { return value == null ? "(null)" : value.ToString(); }
	}

	[Serializable]
	public class LongReactiveProperty : ReactiveProperty<long>
	{
		public LongReactiveProperty(long initialValue) : base(initialValue) { }
	}

	[Serializable]
	public class StringReactiveProperty : ReactiveProperty<string>
	{
		public StringReactiveProperty() { }
	}

	public static class ReactivePropertyExtensions
	{
		public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) { return new ReactiveProperty<T>(source); }

		public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) { return new ReadOnlyReactiveProperty<T>(source); }

		public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue) { return new ReadOnlyReactiveProperty<T>(source, initialValue); }

		// Every value from the source is kept and sent, equal or not.
		public static ReadOnlyReactiveProperty<T> ToSequentialReadOnlyReactiveProperty<T>(this IObservable<T> source) { return new ReadOnlyReactiveProperty<T>(source, false); }
	}
}
