using UnityEngine;

namespace PlatformTools
{
    /// <summary> Options and keys obtainable from the Online Multiplayer for each room created. </summary>
    public struct OnlineRoomProperties
    {
        /// <summary> The minimum amount of players in the room. </summary>
        public uint MinPlayers;

        /// <summary> The maximum amount of players in the room. </summary>
        public uint MaxPlayers;

        /// <summary> The game mode that we are using </summary>
        public uint GameMode;

        /// <summary> Construct a set of properties for each room created </summary>
        /// <param name="minPlayers"> The minimum amount of players in the room</param>
        /// <param name="maxPlayers"> The maximum amount of players in the room</param>
        public OnlineRoomProperties(uint minPlayers, uint maxPlayers, uint gameMode)
        {
            MinPlayers = minPlayers;
            MaxPlayers = maxPlayers;
            GameMode = gameMode;
        }
    }

    public class PlatformToolsManager : MonoBehaviour
    {
        [Header("Platform Options")]
        public bool   Achievements      = false;
        public bool   Rankings          = false;
        public bool   OnlineMultiplayer = false;
        public bool   SocialLogin       = false;
        public bool   SaveGame          = false;

        [Header("Platforms")]
        public ExternalPlatforms EditorPlatform;
        public ExternalPlatforms StandalonePlatform = ExternalPlatforms.Steam;
        public ExternalPlatforms AndroidPlatform = ExternalPlatforms.GooglePlay;
        public ExternalPlatforms IosPlatform = ExternalPlatforms.GameCenter;
        public ExternalPlatforms WindowsMetroPlatform = ExternalPlatforms.XboxLive;

        [Header("Platform Specific Vars")]
        public uint SteamAppId;

        [Header("Platform Specific Testing")]
        public bool SteamResetAchievements;

        [Header("Debugging")]
        public LogLevel debugLevel = LogLevel.LogWarn;

        private void Start()
        {
            // Set the use of the different platform extensions
            Platform.AchievementsEnabled = this.Achievements;
            Platform.RankingsEnabled = Rankings;
            Platform.OnlineMultiplayerEnabled = OnlineMultiplayer;
            Platform.SocialLoginEnabled = SocialLogin;
            Platform.SaveGameEnabled = SaveGame;

            // Set the desired platforms in the platform subsystem
            Platform.EditorPlatform = EditorPlatform; 
            Platform.StandalonePlatform = StandalonePlatform;
            Platform.AndroidPlatform = AndroidPlatform;
            Platform.IosPlatform = IosPlatform;
            Platform.WindowsMetroPlatform = WindowsMetroPlatform;

            // Setting Variables
            Platform.SteamAppId = this.SteamAppId;
            Platform.SteamResetAchievements = this.SteamResetAchievements;

            Log.DebugLevel = debugLevel;
            
            Platform.Initialize();
        }
    }
}
