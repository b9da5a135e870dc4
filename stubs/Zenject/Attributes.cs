// Stand-in for Zenject's injection attribute and IInitializable (not the real Zenject).
using System;

namespace Zenject {
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
	public class InjectAttribute : Attribute {
		public object Id;
	}

	public interface IInitializable {
		void Initialize();
	}
}
