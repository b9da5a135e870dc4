// Stand-in for Unity's UnityEvent and UnityAction (not the real engine): runtime listeners, and the persistent calls
// (target and method name) that a prefab stores for a UnityEvent, called before them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;
	}

	[Serializable]
	public class UnityEvent
	{
		[SerializeField] PersistentCall[] m_PersistentCalls = new PersistentCall[0];
		readonly List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }

		public void Invoke()
		{
			foreach (var p in m_PersistentCalls) p.m_Target.GetType().GetMethod(p.m_MethodName).Invoke(p.m_Target, null);
			foreach (var c in m_Calls.ToArray()) c();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (var c in m_Calls.ToArray()) c(arg0); }
	}
}
