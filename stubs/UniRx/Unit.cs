// Stand-in for UniRx's Unit
using System;

namespace UniRx
{
	[Serializable]
	public struct Unit
	{
		public static readonly Unit Default = new Unit();
	}
}
