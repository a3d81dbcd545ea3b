/*
 * Implements IPlatform on top of the Steamworks API, with achievements held in a local table that
 * mirrors the user's Steam stats. InitializeAchievements loads that table, registers three Steam
 * callbacks and asks Steam for the current stats; the stats-received callback then fills each
 * entry's achieved flag and, for incremental entries, its stat value. Unlocking and incrementing
 * set values through SteamUserStats and then call StoreStats, whose outcome returns through
 * OnUserStatsStored. If Steam rejects a stored value, that handler re-reads every entry through
 * the same path as the first load. InitializeAchievements must run before any other achievement
 * method, because they all index the table it creates.
 */
using UnityEngine;

namespace PlatformTools
{
    public class SteamPlatformManager : IPlatform
    {
		/// <summary>
		/// App id of the running game, set in InitializeAchievements and compared against the
		/// incoming stats callbacks so that results for any other game are ignored.
		/// </summary>
		Steamworks.CGameID gameId;
		
		/// <summary>
		/// Held in fields so that the registered callbacks stay referenced for as long as this
		/// object lives.
		/// </summary>
		protected Steamworks.Callback<Steamworks.UserStatsReceived_t> m_UserStatsReceived;
		protected Steamworks.Callback<Steamworks.UserStatsStored_t> m_UserStatsStored;
		protected Steamworks.Callback<Steamworks.UserAchievementStored_t> m_UserAchievementStored;
		
		/// <summary>
		/// Entry i must describe the Achievements value i, because lookups index the table by
		/// casting the enum (BIG_BANG gives index 2). The table is null until
		/// InitializeAchievements runs.
		/// </summary>
		PlatformTools.Internal.Achievement[] AchievementArray;
		
		#region Constructor
		/// <summary>
		/// Creates the shared Steam API manager only if it is not already initialized; most methods
		/// below check Initialized again before they touch Steam.
		/// </summary>
		public SteamPlatformManager()
        {
            if (!SteamApiManager.Initialized)
            {
                SteamApiManager.CreateInstance();
			}
        }
		#endregion

		#region Achievements
		/// <summary>
		/// The table is loaded even when Steam is not initialized, so later lookups do not hit a
		/// null array.
		/// </summary>
		public void InitializeAchievements()
        {
			AchievementArray = AchievementData.GetArray();
			
			if (SteamApiManager.Initialized)
            {
				gameId = new Steamworks.CGameID(Steamworks.SteamUtils.GetAppID());
				m_UserStatsReceived = Steamworks.Callback<Steamworks.UserStatsReceived_t>.Create(OnUserStatsReceived);
				m_UserStatsStored = Steamworks.Callback<Steamworks.UserStatsStored_t>.Create(OnUserStatsStored);
				m_UserAchievementStored = Steamworks.Callback<Steamworks.UserAchievementStored_t>.Create(OnAchievementStored);
				// Stats arrive later through OnUserStatsReceived; until then each entry keeps the
				// values that GetArray gave it.
				Steamworks.SteamUserStats.RequestCurrentStats();
			}
			else
			{
                Log.Error("PlatformTools [Steam]: Steam Api Manager not initialized");
			}
		}
		
		/// <summary>
		/// Runs both for Steam's reply to RequestCurrentStats and for the synthetic re-validation
		/// call from OnUserStatsStored. It only acts on a successful result for this game's id.
		/// </summary>
		private void OnUserStatsReceived(Steamworks.UserStatsReceived_t pCallback)
		{
			if (SteamApiManager.Initialized)
			{
				if ((ulong)gameId == pCallback.m_nGameID)
				{
					if (pCallback.m_eResult == Steamworks.EResult.k_EResultOK)
					{
						for (int i = 0; i < AchievementArray.Length; i++)
						{
                            // The out argument writes straight into the entry's achieved field; a
                            // failed read is logged and the loop goes on to the next entry.
                            bool ret = Steamworks.SteamUserStats.GetAchievement(AchievementArray[i].platformAchievementId, out AchievementArray[i].achieved);
                            if (!ret)
                            {
                                Log.Error("PlatformTools [Steam]: Achievement not loaded - " + AchievementArray[i].platformAchievementId);
                            }
                            else
                            {
                                Log.Debug("PlatformTools [Steam]: Achievement loaded: " + AchievementArray[i].platformAchievementId);
                            }

                            // Only incremental entries carry a separate progress stat, which is
                            // copied into incrementalValue so that later increments start from
                            // Steam's number.
                            if (AchievementArray[i].incremental)
                            {
                                // get value
                                int value = 0;
                                Steamworks.SteamUserStats.GetStat(AchievementArray[i].platformIncrementalStat, out value);
                                Log.Debug("PlatformTools [Steam]: Incremental Achievement Value: " + value);

                                // update value
                                AchievementArray[i].incrementalValue = value;
                            }
                        }
					}
					else
					{
						Log.Error("[PlatformTools [Steam]: RequestStats - failed, " + pCallback.m_eResult);
					}
				}
			}
		}
		
		/// <summary>
		/// Handles the asynchronous result of StoreStats.
		/// </summary>
		private void OnUserStatsStored(Steamworks.UserStatsStored_t pCallback)
		{
			if ((ulong)gameId == pCallback.m_nGameID)
			{
				if (pCallback.m_eResult == Steamworks.EResult.k_EResultOK)
				{
                    Log.Debug("PlatformTools [Steam]: Stat(s) Stored successfully");
				}
				else if (pCallback.m_eResult == Steamworks.EResult.k_EResultInvalidParam)
				{
                    // One or more stats we set broke a constraint. They've been reverted,
                    // and we should re-iterate the values now to keep in sync.
                    Log.Error("PlatformTools [Steam]: Stat(s) failed to validate");

					// force re-validation
					Steamworks.UserStatsReceived_t pCallbackS;
                    // A fake successful received-stats event for this game, so that
                    // OnUserStatsReceived reloads every achievement flag and stat from Steam.
                    pCallbackS = new Steamworks.UserStatsReceived_t();
					pCallbackS.m_eResult = Steamworks.EResult.k_EResultOK;
					pCallbackS.m_nGameID = (ulong)gameId;
					
					OnUserStatsReceived(pCallbackS);
				}
				else
				{
                    Log.Error("PlatformTools [Steam]: StoreStats - failed, " + pCallback.m_eResult);
				}
			}
		}
		
		private void OnAchievementStored(Steamworks.UserAchievementStored_t pCallback)
        {
        }
		
		/// <summary>
		/// Does nothing once the achievement counts as unlocked. Otherwise it adds quantity to the
		/// cached value and sends the total, so a value of 3 with quantity 2 calls SetStat with 5.
		/// An id outside the table throws IndexOutOfRangeException.
		/// </summary>
		public void IncrementAchievement(Achievements achievementId, int quantity = 1)
		{
			if (SteamApiManager.Initialized)
			{
				if(IsAchievementUnlocked(achievementId) == false)
				{
					PlatformTools.Internal.Achievement tempAchievement = AchievementArray[(int)achievementId];
					tempAchievement.incrementalValue += quantity;
					bool result = Steamworks.SteamUserStats.SetStat(tempAchievement.platformIncrementalStat, tempAchievement.incrementalValue);
					if (!result)
					{
						Log.Error("PlatformTools [Steam]: Achievement increment failed!");
					}
					else
					{
						Log.Debug("PlatformTools [Steam]: " + tempAchievement.name + " Achievement increment completed");
						Log.Debug("PlatformTools [Steam]: new value: " + tempAchievement.incrementalValue);
					}
					
					// Store the changes
					Steamworks.SteamUserStats.StoreStats ();
				}
			}
		}
		
		/// <summary>
		/// Does not check whether the achievement is already unlocked, and it calls StoreStats even
		/// when SetAchievement fails.
		/// </summary>
		public void UnlockAchievement(Achievements achievementId)
		{
			if (SteamApiManager.Initialized)
			{
				PlatformTools.Internal.Achievement tempAchievement = AchievementArray[(int)achievementId];
				Log.Debug("PlatformTools [Steam]: Unlocking Achievement " + tempAchievement.name);
				tempAchievement.achieved = true;
				bool result = Steamworks.SteamUserStats.SetAchievement(tempAchievement.platformAchievementId);
				if (!result)
				{
					Log.Error("PlatformTools [Steam]: Achievement failed to save");
				}
				else
				{
					Log.Debug("PlatformTools [Steam] Achievement saved");
				}

                // StoreStats uploads the pending changes; its result comes back through
                // OnUserStatsStored.
                Steamworks.SteamUserStats.StoreStats ();
			}
		}
		
		/// <summary>
		/// Answers from the cached table without querying Steam, and returns false whenever Steam
		/// is not initialized.
		/// </summary>
		public bool IsAchievementUnlocked(Achievements achievementId)
		{
			if (SteamApiManager.Initialized)
			{
				return AchievementArray[(int)achievementId].achieved;
			}
			return false;
		}
		
		public void ShowAchievements()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		#endregion
		
		#region Leaderboards
		public void ShowAllLeaderboards()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void ShowLeaderboard(Leaderboards leaderboard)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void ReportScore(long score, Leaderboards leaderboard)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
        }
		#endregion
		
		#region Login
		public void InitializeLogin()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void LogIn(System.Action<bool> loginCallback = null)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void LogOut()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		/// <summary>
		/// Counts an initialized Steam API as a logged-in user.
		/// </summary>
		public bool UserIsLogged()
		{
			if (SteamApiManager.Initialized)
			{
				return true;
			}
			return false;
		}
		
		public string GetUserName()
		{
			if (SteamApiManager.Initialized)
			{
				return null;
			}
			return null;
		}
		
		/// <summary>
		/// Returns the user's 64-bit SteamID as a decimal string, or null if Steam is not
		/// initialized.
		/// </summary>
		public string GetUserId()
		{
			if (SteamApiManager.Initialized)
			{                
				Steamworks.CSteamID userId = Steamworks.SteamUser.GetSteamID();
				return userId.m_SteamID.ToString();
			}
			return null;
		}
		
		public void LoadUserAvatar(System.Action<UnityEngine.Texture2D> onAvatarLoaded)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		#endregion

		#region Save Games
		public void WriteSaveGame(string filename, byte[] data, System.TimeSpan timePlayed, System.Action<bool> callback = null)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void ReadSaveGame(string filename, System.Action<bool, byte[]> callback)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		#endregion

		#region Online
		public void InitializeOnlineListener(IOnlinePlatformListener listener)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void ResetOnlineListener()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void QuickMatch(OnlineRoomProperties roomProperties, ulong ExclusiveBitMask)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void Disconnect()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void SendData(bool reliable, string participantId, byte[] data)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}
		
		public void BroadcastData(bool reliable, byte[] data)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
		}

		public bool IsRoomConnected()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
			return false;
		}
		
		public string[] GetConnectedParticipants()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
			return new string[] { };
		}
		
		public string GetParticipantUserName(string participantId)
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
            return string.Empty;
		}
		
		public string GetSelfParticipantId()
		{
			Log.Debug("PlatformTools [Steam]: Function not implemented");
            return string.Empty;
		}
		#endregion
	}
}
