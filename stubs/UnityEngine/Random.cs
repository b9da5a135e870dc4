// Stand-in for Unity's Random (not the real engine).
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Rng = new System.Random();

		public static float value { get { return (float)s_Rng.NextDouble(); } }
		public static int Range(int min, int max) { return min < max ? s_Rng.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
	}
}
