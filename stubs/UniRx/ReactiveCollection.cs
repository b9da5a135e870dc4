// Stand-in for UniRx's ReactiveCollection<T>
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
	/// <summary>
	/// Of UniRx's change streams, only the count stream exists here, so adds, removes, replaces and
	/// moves have no streams of their own.
	/// </summary>
	[Serializable]
	public class ReactiveCollection<T> : Collection<T>
	{
		[NonSerialized]
		Subject<int> countChanged;

		public ReactiveCollection() { }

		public ReactiveCollection(IEnumerable<T> collection) : base(new List<T>(collection)) { }

		protected override void InsertItem(int index, T item) { base.InsertItem(index, item); CountChanged(); }

		protected override void RemoveItem(int index) { base.RemoveItem(index); CountChanged(); }

		protected override void ClearItems()
		{
			int before = Count;
			base.ClearItems();
			if (before > 0) CountChanged();
		}

		void CountChanged() { if (countChanged != null) countChanged.OnNext(Count); }

		// notifyCurrent: each subscriber first gets the count at the time it subscribes.
		public IObservable<int> ObserveCountChanged(bool notifyCurrent = false)
		{
			if (countChanged == null) countChanged = new Subject<int>();
			var changes = countChanged;
			return notifyCurrent ? Observable.Defer(() => changes.StartWith(Count)) : changes;
		}
	}
}
