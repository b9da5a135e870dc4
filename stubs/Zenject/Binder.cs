// Stand-in for Zenject's fluent binding syntax (not the real Zenject).
using System;

namespace Zenject {
	public class Binder {
		public readonly Type[] Contracts;
		public Type Concrete;
		public object Id;
		public object Instance;
		public bool HasInstance;
		public Func<DiContainer, object> Method;
		public bool IsNonLazy;

		public Binder(Type[] contracts) {
			Contracts = contracts;
		}

		public bool Matches(Type contract, object id) {
			return Array.IndexOf(Contracts, contract) >= 0 && Equals(Id, id);
		}

		public Binder To<T>() {
			Concrete = typeof(T);
			return this;
		}

		public Binder FromInstance(object instance) {
			Instance = instance;
			HasInstance = true;
			return this;
		}

		public Binder FromMethod<T>(Func<DiContainer, T> method) {
			Method = c => method(c);
			return this;
		}

		public Binder WithId(object id) {
			Id = id;
			return this;
		}

		// Every binding is single (one instance per concrete type): the game binds nothing transient.
		public Binder AsSingle() {
			return this;
		}

		public Binder NonLazy() {
			IsNonLazy = true;
			return this;
		}
	}
}
