// Stand-in for UniRx's BooleanDisposable: disposing it does nothing.
using System;

namespace UniRx
{
	public sealed class BooleanDisposable : IDisposable
	{
		public void Dispose() { }
	}
}
