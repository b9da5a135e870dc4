// Stand-in for Unity's GameObject (not the real engine): components, active state, lifecycle on activation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true, m_IsPrefab, m_DontDestroy, m_Dying;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false) { }

		// A prefab object (prefab = true) is outside the scene and gets no lifecycle calls.
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_IsPrefab = prefab;
			m_Transform = new Transform();
			Attach(m_Transform);
			if (!prefab) PlayerLoop.s_Objects.Add(this);
		}

		internal void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			PlayerLoop.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			(c as Behaviour)?.UpdateState();
			return c;
		}

		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.m_Components.OfType<T>());
			foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, includeInactive, list);
		}
	}
}
