// Stand-in for Zenject's injection attribute and interfaces (not the real Zenject).
using System;

namespace Zenject {
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
	public class InjectAttribute : Attribute {
		public object Id;
		public bool Optional;
	}

	public interface IInitializable {
		void Initialize();
	}

	public class ZenjectException : Exception {
		public ZenjectException(string message) : base(message) {}
	}
}
