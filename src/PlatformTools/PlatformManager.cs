using System;
using UnityEngine;

namespace PlatformTools
{
	//-----------------------------------------------------------------------
	// Aggregate all supported platforms for the game.
	//-----------------------------------------------------------------------
	public enum Achievements
	{
		// Tutorial
		REPOKER,							// You have successfully completed the mention tutorial
		GIVE_ME_FIVE,						// You have successfully completed the target tutorial
		BIG_BANG,							// You have successfully completed the detonator tutorial
		DANGEROUS_FRIENDSHIP,				// You have successfully completed the ally tutorial

		// Bombs
		AREA_OF_EFFECT,						// You have played the Bomb Challenge
		LABORAL_ACCIDENT,					// You have killed your ally using a bomb with detonator
		GRENADIER,							// You have played the Anger Bomb Challenge
		QUARRY,								// You have played the Target Challenge
		WHACKAMOLE,							// You have played the Detonator + Target Challenge

		// Objects
		BACK_TO_HOGWARTS,					// You have played the Broomstick Challenge
		TITANFALL,							// You have played the Huge Rock Challenge
		ARACHNOPHOBIA,						// You have played the Spider Web Challenge

		// Versus Mode
		BLACK_HAWK,							// You have played a Versus Match
		BLACK_HAWK_M,						// You have played a Mex Match
		PIECE_OF_CAKE,						// You have finished the Straight Challenge
		LETS_ROCK,							// You have finished the Three Figures Challenge															
		DAMN_IM_GOOD,						// You have finished the Box Challenge
		TO_THE_SKY,							// You have finished the Tower Challenge
		MULTICOLOR,							// You have finished the Four Corners
		NO_CHANCE,							// You have finished the Bull's eye Challenge
		DUEL,								// You have played a 1 vs 1 match match
		RANDOM_FIGHTERS,					// You have played a mixed match
		OVER_9000,							// You have got the Yelling Orb and have generated 7 combo hits
		TAKE_THIS,							// You have got the Flying Weapon and have killed a opponent
	}

	public enum ExternalPlatforms
	{
		PlayerprefsDummy,
		Steam,
		GooglePlay,
		GameCenter,
		XboxLive,
		Disabled,
		Custom
	}

	public interface IOnlinePlatformListener
	{
		void OnRoomConnected();
		void OnRoomCompleted();
		void OnPlayerJoinedRoom(string participantId);
		void OnPlayerLeftRoom(string participantId);
		void OnDataReceived(bool reliable, byte[] data, string senderParticipantId);
		void OnConnectionClosed();
	}

	//-----------------------------------------------------------------------
	// Base class for all platforms.
	//-----------------------------------------------------------------------
	public interface IPlatform
	{
		// Achievements
		void InitializeAchievements ();
		void IncrementAchievement (Achievements achievementId, int quantity = 1);
		void UnlockAchievement (Achievements achievementId);
		bool IsAchievementUnlocked (Achievements achievementId);
		void ShowAchievements ();

		// Leaderboards
		void ShowAllLeaderboards ();
		void ShowLeaderboard (Leaderboards leaderboard);
		void ReportScore (long score, Leaderboards leaderboard);

		// Login
		void InitializeLogin ();
		void LogIn (System.Action<bool> loginCallback = null);
		void LogOut ();

		bool UserIsLogged ();
		string GetUserName ();
		string GetUserId ();
		void LoadUserAvatar (Action<Texture2D> onAvatarLoaded);

		// Save Games
		void WriteSaveGame (string filename, byte[] data, TimeSpan timePlayed, Action<bool> callback = null);
		void ReadSaveGame(string filename, Action<bool, byte[]> callback);
		
		// Online
		void InitializeOnlineListener(IOnlinePlatformListener listener);

		void ResetOnlineListener();
		
		void QuickMatch(OnlineRoomProperties roomProperties, ulong ExclusiveBitMask);
		
		void Disconnect();
		
		void SendData(bool reliable, string participantId, byte[] data);
		
		void BroadcastData(bool reliable, byte[] data);
		
		bool IsRoomConnected();
		
		string[] GetConnectedParticipants();
		
		string GetParticipantUserName(string participantId);
		
		string GetSelfParticipantId();
	}
}
