// Stand-in for Zenject's MonoInstaller and SceneContext (not the real Zenject).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject {
	public abstract class MonoInstaller : MonoBehaviour {
		[Inject] protected DiContainer Container;

		public abstract void InstallBindings();
	}

	// Installs its installers, injects the scene's MonoBehaviours, then initializes the IInitializables.
	[DefaultExecutionOrder(-9999)]
	public class SceneContext : MonoBehaviour {
		public List<MonoInstaller> Installers = new List<MonoInstaller>();
		public DiContainer Container { get; private set; }

		void Awake() {
			Container = new DiContainer();
			foreach (var installer in Installers) {
				Container.Inject(installer);
				installer.InstallBindings();
			}
			foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Container.InjectGameObject(root);
			Container.ResolveNonLazy();
			foreach (var initializable in Container.ResolveAll<IInitializable>().Distinct()) initializable.Initialize();
		}
	}
}
