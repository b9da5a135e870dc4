// Stand-in for Unity's Time (not the real engine): advanced by PlayerLoop.RunFrame.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt) { frameCount++; deltaTime = dt; time += dt; }
		internal static void Reset() { time = deltaTime = 0f; frameCount = 0; }
	}
}
