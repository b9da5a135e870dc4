// Stand-in for Unity's Camera and ParticleSystem (not the real engine). Camera.main is the first enabled camera on an
// object tagged "MainCamera"; viewport points are world points relative to the camera. ParticleSystem draws nothing.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return PlayerLoop.s_Behaviours.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera"); }
		}

		public Vector3 WorldToViewportPoint(Vector3 position) { return position - transform.position; }
		public Vector3 ViewportToWorldPoint(Vector3 position) { return position + transform.position; }
	}

	public class ParticleSystem : Component
	{
		public void Emit(int count) { }
	}
}
