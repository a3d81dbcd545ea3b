// Plain stand-in for Steamworks.NET, written from this project's calls.
// An in-memory Steam client: API start/stop, ids, user stats and achievements, queued callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultInvalidParam = 8,
	}

	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	public struct CGameID
	{
		readonly ulong m_GameID;

		public CGameID(AppId_t appId)
		{
			m_GameID = appId.m_AppId;
		}

		public static explicit operator ulong(CGameID id)
		{
			return id.m_GameID;
		}
	}

	public struct CSteamID
	{
		public ulong m_SteamID;
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
	}

	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		public static Callback<T> Create(DispatchDelegate func)
		{
			SteamAPI.handlers.Add(func);
			return new Callback<T>();
		}

		internal static void Post(T message)
		{
			SteamAPI.pending.Add(() =>
			{
				foreach (Delegate d in SteamAPI.handlers.ToArray())
				{
					(d as DispatchDelegate)?.Invoke(message);
				}
			});
		}
	}

	public static class SteamAPI
	{
		internal static bool running;
		internal static uint appId;
		internal static readonly List<Delegate> handlers = new List<Delegate>();
		internal static readonly List<Action> pending = new List<Action>();

		static SteamAPI()
		{
			EngineHost.resetListeners += () =>
			{
				running = false;
				appId = 0;
				handlers.Clear();
				pending.Clear();
				SteamUserStats.Clear();
			};
		}

		/// <summary>
		/// Always succeeds here, with no running Steam client and no app id needed; the real
		/// SteamAPI.Init returns false when it cannot reach the client.
		/// </summary>
		public static bool Init()
		{
			running = true;
			return true;
		}

		public static void RunCallbacks()
		{
			Action[] due = pending.ToArray();
			pending.Clear();
			foreach (Action a in due)
			{
				a();
			}
		}

		public static void Shutdown()
		{
			running = false;
			pending.Clear();
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			// A fixed id comes back whoever is signed in, where Steamworks gives the signed-in
			// user's id.
			return new CSteamID { m_SteamID = 76561197960265729UL };
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return new AppId_t(SteamAPI.appId);
		}
	}

	public static class SteamUserStats
	{
		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly List<string> unlockedSinceStore = new List<string>();

		internal static void Clear()
		{
			achievements.Clear();
			stats.Clear();
			unlockedSinceStore.Clear();
		}

		public static bool RequestCurrentStats()
		{
			Callback<UserStatsReceived_t>.Post(new UserStatsReceived_t { m_nGameID = SteamAPI.appId, m_eResult = EResult.k_EResultOK });
			return SteamAPI.running;
		}

		public static bool GetAchievement(string name, out bool achieved)
		{
			achievements.TryGetValue(name, out achieved);
			return SteamAPI.running;
		}

		public static bool SetAchievement(string name)
		{
			// This works even before any stats are received, while Steamworks refuses until the
			// RequestCurrentStats callback has arrived.
			if (!achievements.GetValueOrDefault(name))
			{
				unlockedSinceStore.Add(name);
			}
			achievements[name] = true;
			return SteamAPI.running;
		}

		public static bool GetStat(string name, out int value)
		{
			stats.TryGetValue(name, out value);
			return SteamAPI.running;
		}

		public static bool SetStat(string name, int value)
		{
			stats[name] = value;
			return SteamAPI.running;
		}

		public static bool StoreStats()
		{
			Callback<UserStatsStored_t>.Post(new UserStatsStored_t { m_nGameID = SteamAPI.appId, m_eResult = EResult.k_EResultOK });
			foreach (string name in unlockedSinceStore)
			{
				Callback<UserAchievementStored_t>.Post(new UserAchievementStored_t());
			}
			unlockedSinceStore.Clear();
			return SteamAPI.running;
		}

		public static bool ResetAllStats(bool achievementsToo)
		{
			stats.Clear();
			if (achievementsToo)
			{
				achievements.Clear();
			}
			return SteamAPI.running;
		}
	}
}
