/*
 * The game's door to the online platform. PlatformToolsManager fills in the settings, then
 * Initialize picks the platform set for the one the game runs on (editor, standalone, Android,
 * iOS, Windows Store), makes its IPlatform (Steam -> SteamPlatformManager, PlayerprefsDummy ->
 * DummyPlatformManager; Disabled, and platforms this game has no manager for, get none) and,
 * with achievements enabled, loads them once the platform counts as set. Every call is safe
 * before Initialize or without a platform: nothing unlocks and nothing reads as unlocked.
 */

namespace PlatformTools
{
	public static class Platform
	{
		public static bool AchievementsEnabled;
		public static bool RankingsEnabled;
		public static bool OnlineMultiplayerEnabled;
		public static bool SocialLoginEnabled;
		public static bool SaveGameEnabled;

		public static ExternalPlatforms EditorPlatform;
		public static ExternalPlatforms StandalonePlatform;
		public static ExternalPlatforms AndroidPlatform;
		public static ExternalPlatforms IosPlatform;
		public static ExternalPlatforms WindowsMetroPlatform;

		public static uint SteamAppId;
		public static bool SteamResetAchievements;

		private static ExternalPlatforms currentPlatform = ExternalPlatforms.Disabled;
		private static IPlatform platform;
		private static bool achievementsLoaded;

		public static void Initialize()
		{
#if UNITY_EDITOR
			currentPlatform = EditorPlatform;
#elif UNITY_ANDROID
			currentPlatform = AndroidPlatform;
#elif UNITY_IOS
			currentPlatform = IosPlatform;
#elif UNITY_WSA
			currentPlatform = WindowsMetroPlatform;
#else
			currentPlatform = StandalonePlatform;
#endif
			achievementsLoaded = false;
			switch (currentPlatform)
			{
				case ExternalPlatforms.Steam:
					platform = new SteamPlatformManager();
					break;
				case ExternalPlatforms.PlayerprefsDummy:
					platform = new DummyPlatformManager();
					break;
				default:
					platform = null;
					if (currentPlatform != ExternalPlatforms.Disabled)
					{
						Log.Warn("[PlatformTools] No platform manager for " + currentPlatform);
					}
					return;
			}

			if (SocialLoginEnabled)
			{
				platform.InitializeLogin();
			}

			if (AchievementsEnabled)
			{
				platform.InitializeAchievements();
				achievementsLoaded = true;
			}
		}

		public static bool IsPlatformSet()
		{
			return platform != null;
		}

		public static ExternalPlatforms GetCurrentPlatform()
		{
			return currentPlatform;
		}

		public static string GetUserId()
		{
			return platform != null ? platform.GetUserId() : null;
		}

		public static void UnlockAchievement(Achievements achievement)
		{
			if (achievementsLoaded)
			{
				platform.UnlockAchievement(achievement);
			}
		}

		public static void IncrementAchievement(Achievements achievement, int quantity = 1)
		{
			if (achievementsLoaded)
			{
				platform.IncrementAchievement(achievement, quantity);
			}
		}

		public static bool IsAchievementUnlocked(Achievements achievement)
		{
			return achievementsLoaded && platform.IsAchievementUnlocked(achievement);
		}
	}
}
