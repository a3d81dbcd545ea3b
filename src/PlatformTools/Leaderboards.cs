/*
 * The game's leaderboards, one member for each id in LeaderboardsData.LeaderboardsId; the game
 * has none yet.
 */
namespace PlatformTools
{
	public enum Leaderboards
	{
	}
}
