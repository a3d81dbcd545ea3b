// Plain stand-in for UnityEngine, written from this project's calls.
// Time: the player loop's clock (scaled and unscaled); inside FixedUpdate deltaTime and time are the fixed step's.
namespace UnityEngine
{
	public static class Time
	{
		internal static float now, unscaledNow, delta, unscaledDelta, fixedNow, levelStart;
		internal static bool inFixed;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float time { get { return inFixed ? fixedNow : now; } }
		public static float unscaledTime { get { return unscaledNow; } }
		public static float timeSinceLevelLoad { get { return now - levelStart; } }

		internal static void Advance(float dt)
		{
			unscaledDelta = dt;
			delta = dt * timeScale;
			unscaledNow += dt;
			now += delta;
		}

		internal static void Reset()
		{
			now = unscaledNow = delta = unscaledDelta = fixedNow = levelStart = 0f;
			inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
