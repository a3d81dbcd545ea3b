using UnityEngine;

namespace PlatformTools
{
    /// <summary>
    /// Set here the identifiers for the leaderboards that are going to be referenced
    /// on the game. This information will be used to try to submit scores to the leaderboards
    /// whenever a key event happens (end of session, end of day, etc..)
    /// </summary>
    public static class LeaderboardsData
    {
        /// <summary>
        /// An array with strings that uniquely identify each of the available leaderboards on the game
        /// </summary>
        public static string[] LeaderboardsId = new string[0];
    }
}
