// Stand-in for Unity's Component and Behaviour (not the real engine): Awake/OnEnable/OnDisable follow activation and enabled.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool m_Awoken, m_Started, m_EnabledCalled;

		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; UpdateState(); }
		}

		public bool isActiveAndEnabled { get { return m_EnabledCalled; } }

		// Brings the lifecycle calls up to date with the object's state: Awake once, then OnEnable/OnDisable.
		internal void UpdateState()
		{
			var go = m_GameObject;
			if (m_Destroyed) return;
			if (go.m_IsPrefab || go.m_Dying || !go.activeInHierarchy)
			{
				if (m_EnabledCalled) { m_EnabledCalled = false; PlayerLoop.Send(this, "OnDisable"); }
				return;
			}
			if (PlayerLoop.s_Loading) return;
			if (!m_Awoken)
			{
				m_Awoken = true;
				PlayerLoop.s_Behaviours.Add(this);
				PlayerLoop.Send(this, "Awake");
				if (m_Destroyed || !go.activeInHierarchy) return;
			}
			if (m_Enabled != m_EnabledCalled)
			{
				m_EnabledCalled = m_Enabled;
				PlayerLoop.Send(this, m_Enabled ? "OnEnable" : "OnDisable");
			}
		}
	}
}
