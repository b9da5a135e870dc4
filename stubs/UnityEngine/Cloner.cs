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
	/// <summary>
	/// Builds the whole copied tree first, mapping each original to its copy, and then copies
	/// fields, so that references into the tree are sent to the copies.
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent)
		{
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map, 0);
			var t = root.m_Transform;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			else t.m_LocalPosition = src.transform.position;
			foreach (var go in map.Values.OfType<GameObject>()) { go.m_IsPrefab = false; PlayerLoop.s_Objects.Add(go); }
			PlayerLoop.Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { m_Active = src.m_Active, tag = src.tag };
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
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, depth));
				}
		}

		static bool Serializable(Type t)
		{
			// Nested containers, such as an array of arrays or a list of lists, pass this check
			// and are copied, whereas Unity's serializer skips such fields.
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false));
		}

		static object CopyValue(object v, object current, Dictionary<Object, Object> map, int depth)
		{
			// A null array, list or serializable class value stays null in the clone, whereas
			// Unity's serializer gives the clone an empty container or a new instance.
			if (v == null) return null;
			var o = v as Object;
			if (o != null) { Object c; return map.TryGetValue(o, out c) ? c : o; }
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth >= 10) return null;
			var array = v as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), null, map, depth + 1), i);
				return copy;
			}
			var list = v as IList;
			if (list != null)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var e in list) copy.Add(CopyValue(e, null, map, depth + 1));
				return copy;
			}
			var target = current != null && current.GetType() == t ? current : New(t);
			CopyFields(v, target, map, depth + 1);
			return target;
		}

		static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
