// Stand-in for Zenject's DiContainer (not the real Zenject): a small reflection container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject {
	public class DiContainer {
		readonly List<Binder> bindings = new List<Binder>();
		readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
		readonly DiContainer parent;
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public DiContainer() {}

		// A card prefab with its own installer gets a child container, as under Zenject's GameObjectContext.
		public DiContainer(DiContainer parent) {
			this.parent = parent;
		}

		public Binder Bind<T>() {
			return Bind(typeof(T));
		}

		public Binder Bind(params Type[] contracts) {
			var binder = new Binder(contracts);
			bindings.Add(binder);
			return binder;
		}

		public Binder BindInstance<T>(T instance) {
			return Bind<T>().FromInstance(instance);
		}

		public Binder BindInterfacesAndSelfTo<T>() {
			return Bind(typeof(T).GetInterfaces().Append(typeof(T)).ToArray()).To<T>().AsSingle();
		}

		public Binder BindFactory<TParam1, TValue, TFactory>() where TFactory : Factory<TParam1, TValue> {
			return Bind<TFactory>().AsSingle();
		}

		public Binder BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : Factory<TParam1, TParam2, TValue> {
			return Bind<TFactory>().AsSingle();
		}

		public T Resolve<T>() {
			return (T)Resolve(typeof(T), null);
		}

		public T ResolveId<T>(object id) {
			return (T)Resolve(typeof(T), id);
		}

		public List<T> ResolveAll<T>() {
			return All(typeof(T), null).Cast<T>().ToList();
		}

		IEnumerable<object> All(Type contract, object id) {
			return bindings.Where(b => b.Matches(contract, id)).Select(Provide).ToList();
		}

		object Resolve(Type type, object id) {
			if (type == typeof(DiContainer)) return this;
			// Takes the first matching binding when several match; Zenject's own Resolve throws
			// when more than one binding matches.
			var binding = bindings.FirstOrDefault(b => b.Matches(type, id));
			if (binding != null) return Provide(binding);
			if (parent != null) return parent.Resolve(type, id);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in All(type.GetGenericArguments()[0], id)) list.Add(item);
				return list;
			}
			throw new Exception("Unable to resolve " + type.Name + (id != null ? " with id " + id : ""));
		}

		object Provide(Binder b) {
			if (b.HasInstance) return b.Instance;
			if (b.Method != null) return b.FromInstance(b.Method(this)).Instance;
			var concrete = b.Concrete ?? b.Contracts[0];
			object instance;
			if (!singletons.TryGetValue(concrete, out instance)) {
				instance = Construct(concrete, new List<object>());
				singletons[concrete] = instance;
				Inject(instance, new List<object>());
			}
			return instance;
		}

		public T Instantiate<T>(params object[] extraArgs) {
			var args = extraArgs.ToList();
			var instance = Construct(typeof(T), args);
			Inject(instance, args);
			return (T)instance;
		}

		object Construct(Type type, List<object> args) {
			var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
			return ctor.Invoke(ctor.GetParameters().Select(p => Value(p.ParameterType, null, args)).ToArray());
		}

		object Value(Type type, object id, List<object> args) {
			var extra = args.FirstOrDefault(a => a != null && type.IsInstanceOfType(a));
			if (extra != null) {
				args.Remove(extra);
				return extra;
			}
			return Resolve(type, id);
		}

		public void Inject(object instance) {
			Inject(instance, new List<object>());
		}

		void Inject(object instance, List<object> args) {
			var hierarchy = new List<Type>();
			for (var t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);
			foreach (var t in hierarchy) {
				foreach (var field in t.GetFields(Members)) {
					var attribute = field.GetCustomAttribute<InjectAttribute>();
					if (attribute != null) field.SetValue(instance, Value(field.FieldType, attribute.Id, args));
				}
			}
			foreach (var t in hierarchy) {
				foreach (var method in t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute)))) {
					method.Invoke(instance, method.GetParameters().Select(p => Value(p.ParameterType, null, args)).ToArray());
				}
			}
		}

		public void InjectGameObject(GameObject gameObject) {
			var container = this;
			var installers = gameObject.GetComponents<MonoInstaller>();
			if (installers.Length > 0 && gameObject.GetComponent<SceneContext>() == null) {
				container = new DiContainer(this);
				foreach (var installer in installers) {
					container.Inject(installer);
					installer.InstallBindings();
				}
			}
			foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) {
				if (!(behaviour is MonoInstaller) && !(behaviour is SceneContext)) container.Inject(behaviour);
			}
		}

		public GameObject InstantiatePrefab(GameObject prefab) {
			var wasActive = prefab.activeSelf;
			prefab.SetActive(false);
			var clone = UnityEngine.Object.Instantiate(prefab);
			prefab.SetActive(wasActive);
			InjectGameObject(clone);
			clone.SetActive(wasActive);
			return clone;
		}

		public void ResolveNonLazy() {
			foreach (var b in bindings.Where(b => b.IsNonLazy).ToList()) Provide(b);
		}
	}
}
