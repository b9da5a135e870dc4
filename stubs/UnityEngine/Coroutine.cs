// Stand-in for Unity's Coroutine and WaitUntil (not the real engine); PlayerLoop steps coroutines after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal int m_Frame;

		internal Coroutine(MonoBehaviour owner) { m_Owner = owner; }
	}

	// Stepped as a nested routine: it waits while the predicate is false.
	public sealed class WaitUntil : IEnumerator
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public object Current { get { return null; } }
		public bool MoveNext() { return !m_Predicate(); }
		public void Reset() { }
	}
}
