/*
 * Builds the ring of tiles around a board's rows x cols grid (corners included), as children of
 * this object, lined up with the tiles a TileAutoMapper on the same object makes. With
 * useOwnTileSize false it keeps the tile size it is given (the inner grid's), else it uses and
 * reports its own tileSize.
 */
using UnityEngine;
using System.Collections.Generic;

public class BorderTileAutoMapper : TileAutoMapper
{
	public GameObject[] MakeGrid(int rows, int height, int cols, ref Vector3 tileSize_, bool useOwnTileSize)
	{
		if (useOwnTileSize)
		{
			tileSize_ = tileSize;
		}

		List<GameObject> tiles = new List<GameObject>();
		for (int row = -1; row <= rows; row++)
		{
			for (int level = 0; level < height; level++)
			{
				for (int col = -1; col <= cols; col++)
				{
					if (row == -1 || row == rows || col == -1 || col == cols)
					{
						tiles.Add(MakeTile(row, level, col, rows, cols, tileSize_));
					}
				}
			}
		}

		return tiles.ToArray();
	}
}
