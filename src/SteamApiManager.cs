/*
 * Keeps the Steam API running for the whole game on one persistent object. On creation it starts
 * the API, resetting stats and achievements when Platform.SteamResetAchievements asks for it
 * (testing). It runs the Steam callbacks every frame and shuts the API down when the game quits.
 */
using UnityEngine;
using Steamworks;
using PlatformTools;

public class SteamApiManager : MonoBehaviour
{
	protected static SteamApiManager instance;

	protected static bool mInitialized;
	public static bool Initialized
	{
		get { return mInitialized; }
	}

	public static void CreateInstance()
	{
		if (instance == null)
		{
			new GameObject("SteamApiManager").AddComponent<SteamApiManager>();
		}
	}

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);

		mInitialized = SteamAPI.Init();
		if (!mInitialized)
		{
			Log.Error("PlatformTools [Steam]: SteamAPI.Init failed (Steam not running or game not owned)");
			return;
		}

		if (Platform.SteamResetAchievements)
		{
			SteamUserStats.ResetAllStats(true);
		}
	}

	void Update()
	{
		if (mInitialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	void OnDestroy()
	{
		if (instance != this)
		{
			return;
		}

		if (mInitialized)
		{
			SteamAPI.Shutdown();
		}
		mInitialized = false;
		instance = null;
	}
}
