// Stand-in for UniRx's CompositeDisposable
using System;
using System.Collections.Generic;

namespace UniRx
{
	/// <summary>
	/// Lacks UniRx's Add, Remove and Count.
	/// </summary>
	public sealed class CompositeDisposable : IDisposable
	{
		readonly List<IDisposable> items;

		public CompositeDisposable(params IDisposable[] disposables) { items = new List<IDisposable>(disposables); }

		public void Dispose()
		{
			var all = items.ToArray();
			items.Clear();
			foreach (var d in all) d.Dispose();
		}
	}
}
