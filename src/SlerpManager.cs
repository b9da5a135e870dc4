using UnityEngine;
using Zenject;

/// <summary>
/// Flies one pooled particle to Target, from a HUD position or from a world position seen by the UI camera.
/// </summary>
public class SlerpManager : MonoBehaviour {
	[Inject(Id = "UiCamera")] Camera uiCamera;

	public PoolManager Pool;
	public Animator Target;
	public string Trigger = "Coinhit";
	public float JourneyTime = 0.6f;

	public void SlerpFromHud(Vector3 from) {
		Pool.GetPooledComponent<SlerpParticle>().SlerpParticlesToUI(from, Target.transform.position, JourneyTime, Target, Trigger);
	}

	public void SlerpFromWorld(Vector3 from) {
		Pool.GetPooledComponent<SlerpParticle>().SlerpParticlesToUI(from, Target.transform.position, JourneyTime, Target, Trigger, uiCamera);
	}
}
