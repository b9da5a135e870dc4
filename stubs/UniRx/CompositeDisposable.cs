// Stand-in for UniRx's CompositeDisposable (Rx operators handed to System.Reactive)
using System;
using System.Collections.Generic;

namespace UniRx
{
	public sealed class CompositeDisposable : IDisposable
	{
		readonly List<IDisposable> items;
		bool disposed;

		public CompositeDisposable(params IDisposable[] disposables) { items = new List<IDisposable>(disposables); }

		public void Add(IDisposable item)
		{
			if (disposed) item.Dispose(); else items.Add(item);
		}

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			foreach (var d in items) d.Dispose();
			items.Clear();
		}
	}
}
