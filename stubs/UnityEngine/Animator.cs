// Stand-in for Unity's Animator (not the real engine): plays nothing; records what the game asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Stand-in: raised on every SetTrigger, so a test or the start can play an animation's events.
		public static event Action<Animator, string> TriggerSet;

		// Stand-in: every trigger set, in order.
		public readonly List<string> Triggers = new List<string>();

		public void SetTrigger(string name)
		{
			Triggers.Add(name);
			TriggerSet?.Invoke(this, name);
		}
	}
}
