// Plain stand-in for UnityEngine, written from this project's calls.
// Light, LensFlare, Projector and RenderSettings: values only, nothing is lit.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public class Projector : Behaviour
	{
		public float orthographicSize = 10f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight;

		static RenderSettings()
		{
			Defaults();
			EngineHost.resetListeners += Defaults;
		}

		static void Defaults()
		{
			ambientLight = new Color(0.2f, 0.2f, 0.2f);
		}
	}
}
