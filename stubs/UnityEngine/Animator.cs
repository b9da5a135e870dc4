// Stand-in for Unity's Animator (not the real engine): plays nothing; records what the game asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Stand-in: every trigger set, in order.
		public readonly List<string> Triggers = new List<string>();

		public void SetTrigger(string name) { Triggers.Add(name); }
	}
}
