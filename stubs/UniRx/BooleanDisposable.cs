// Stand-in for UniRx's BooleanDisposable (Rx operators handed to System.Reactive)
using System;

namespace UniRx
{
	public sealed class BooleanDisposable : IDisposable
	{
		public void Dispose() { }
	}
}
