// Stand-in for Unity's object cloning behind Instantiate (not the real engine): copies serialized fields the way Unity
// serializes them and remaps references that point inside the cloned tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.ShallowCopy();
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map, 0);
			var t = root.m_Transform;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			else { t.m_LocalPosition = src.transform.position; t.m_LocalRotation = src.transform.rotation; }
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			foreach (var go in map.Values.OfType<GameObject>()) { go.m_IsPrefab = parent != null && parent.gameObject.m_IsPrefab; if (!go.m_IsPrefab) PlayerLoop.s_Objects.Add(go); }
			PlayerLoop.Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { m_Active = src.m_Active, tag = src.tag };
			if (src.m_Transform is RectTransform) go.m_Transform.ReplaceWith(new RectTransform());
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (var c in src.m_Components.Where(c => !(c is Transform)))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (var child in src.m_Transform.m_Children)
			{
				var t = CloneTree(child.gameObject, map).m_Transform;
				t.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(t);
			}
			return go;
		}

		// Public fields and [SerializeField] ones, not readonly or [NonSerialized], of serializable types.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType)) continue;
					var v = CopyValue(f.GetValue(src), f.GetValue(dst), map, depth);
					if (v != Skip) f.SetValue(dst, v);
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
				|| (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false));
		}

		static object CopyValue(object v, object current, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if (o != null) { Object c; return map.TryGetValue(o, out c) ? c : o; }
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Events.UnityEventBase) return Activator.CreateInstance(t, true);
			if (depth >= 10) return Skip;
			var array = v as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Element(array.GetValue(i), map, depth), i);
				return copy;
			}
			var list = v as IList;
			if (list != null)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var e in list) copy.Add(Element(e, map, depth));
				return copy;
			}
			var target = current != null && current.GetType() == t ? current : New(t);
			CopyFields(v, target, map, depth + 1);
			return target;
		}

		static object Element(object e, Dictionary<Object, Object> map, int depth)
		{
			var v = CopyValue(e, null, map, depth + 1);
			return v == Skip ? null : v;
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
