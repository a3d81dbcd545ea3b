/*
 * End-to-end tests of the level scene. The constructor resets the host, then registers and loads
 * `LevelScene` before each test. `Count` tallies the characters of the text board that
 * `LevelScene.BoardView` draws for the scene's `PiecesPanel`. One test plays a few seconds and
 * walks the player one tile right. The other lets time run until the board fills and checks that
 * the level ends as lost.
 */
using Rewired;
using UnityEngine;
using Xunit;

public class StartTests
{
	public StartTests()
	{
		EngineHost.Reset();
		LevelScene.Register();
		Application.LoadLevel(LevelScene.Name);
	}

	static PiecesPanel Panel { get { return Object.FindObjectOfType<PiecesPanel>(); } }

	/// <summary>
	/// Counts the board characters that the predicate accepts; an empty board gives 0.
	/// </summary>
	static int Count(string board, System.Func<char, bool> which)
	{
		int n = 0;
		foreach (char c in board)
		{
			n += which(c) ? 1 : 0;
		}
		return n;
	}

	[Fact]
	public void LevelScenePlaysPiecesFallAndThePlayerWalks()
	{
		EngineHost.RunSeconds(3f);
		string before = LevelScene.BoardView(Panel);
		PlayerMoveController player = Object.FindObjectOfType<PlayerMoveController>();
		PieceTile start = player.tile;

		// Holds right for 0.2 seconds and then releases; the test expects exactly one tile of
		// movement, with the player snapped onto that tile's position.
		InputHost.SetAxis(0, InputMappings.Horizontal, 1);
		EngineHost.RunSeconds(0.2f);
		InputHost.SetAxis(0, InputMappings.Horizontal, 0);
		EngineHost.RunSeconds(0.2f);

		Assert.Equal(1, Count(before, c => c == 'P'));
		// Apart from the single 'P', at least four uppercase cells are expected after three
		// seconds. The board text is passed as the failure message.
		Assert.True(Count(before, char.IsUpper) - 1 >= 4, before);
		Assert.Equal(start.x + 1, player.tile.x);
		Assert.Equal(start.y, player.tile.y);
		Assert.Equal(player.tile.transform.position, player.transform.position);
	}

	[Fact]
	public void FullBoardEndsTheLevelLost()
	{
		// Null means the result listener never fired, so `Assert.False` fails both when there is
		// no result and when the result is a victory.
		bool? result = null;
		LevelManager.instance.gameResultListeners += victory => result = victory;

		EngineHost.RunSeconds(200f);

		Assert.True(LevelManager.instance.isEnded);
		Assert.False(result);
		Assert.Equal(0, Count(LevelScene.BoardView(Panel), c => c == '.'));
	}
}
