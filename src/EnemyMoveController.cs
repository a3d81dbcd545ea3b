/*
 * The MoveController of a boss that places itself on the board, like the moleman. Setting
 * targetTile reports the tile to the panel at once, so pieces and players treat it as taken while
 * the enemy is out, and null frees it. Nothing pushes or rejects the enemy off its tile: an object
 * dropped on it falls on the enemy itself.
 */
using UnityEngine;

public class EnemyMoveController : MoveController
{
	public override PieceTile targetTile
	{
		get { return base.targetTile; }
		set
		{
			base.targetTile = value;
			if (moveListeners != null)
			{
				moveListeners(this, true);
			}
			if (instanceMoveListeners != null)
			{
				instanceMoveListeners(this, true);
			}
		}
	}

	protected override bool TryToDisplace(int x, int y, MoveController pusher_)
	{
		pushed = null;
		return false;
	}

	public override bool RejectedTo(int x, int y)
	{
		return false;
	}
}
