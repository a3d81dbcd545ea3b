// Plain stand-in for UnityEngine, written from this project's calls.
// Screen, Resolution and QualitySettings: settings kept in memory (back to defaults on EngineHost.Reset).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen;

		static Screen()
		{
			Defaults();
			EngineHost.resetListeners += Defaults;
		}

		static void Defaults()
		{
			width = 1920;
			height = 1080;
			fullScreen = true;
		}

		public static Resolution[] resolutions
		{
			get
			{
				return new Resolution[]
				{
					new Resolution { width = 1280, height = 720 },
					new Resolution { width = 1600, height = 900 },
					new Resolution { width = 1920, height = 1080 }
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The new size shows at once, where Unity applies a resolution change only after the
			// current frame.
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		static int level;
		public static int vSyncCount;

		static QualitySettings()
		{
			Defaults();
			EngineHost.resetListeners += Defaults;
		}

		static void Defaults()
		{
			level = 5;
			vSyncCount = 1;
		}

		public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}
}
