// Plain stand-in for UnityEngine, written from this project's calls.
// Random: over System.Random, seeded by the host (EngineHost.SeedRandom).
namespace UnityEngine
{
	public static class Random
	{
		internal static System.Random rng = new System.Random(0);

		public static float value { get { return (float)rng.NextDouble(); } }
		public static float Range(float min, float max) { return min + value * (max - min); }
		public static int Range(int min, int max) { return max > min ? min + rng.Next(max - min) : min; }

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector3 v = insideUnitSphere;
				while (v.x * v.x + v.y * v.y > 1f) v = insideUnitSphere;
				return new Vector2(v.x, v.y);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
