/*
 * Builds the tiles of a board as children of this object: columns along x, rows along z and
 * height levels along y, spaced by tileSize and centred on this object. Each tile is a copy of
 * tilePrefab (or a bare object) with a PieceTile and a box collider just below its surface, on the
 * tile layer of the PiecesPanel it belongs to, since the panel and the object droppers find tiles
 * by raycasting down (or up) onto them. PiecesPanel reads the tile size back.
 */
using UnityEngine;

public class TileAutoMapper : MonoBehaviour
{
	public GameObject tilePrefab;
	public Vector3 tileSize = Vector3.one;

	public GameObject[] MakeGrid(int rows, int height, int cols, ref Vector3 tileSize_)
	{
		tileSize_ = tileSize;

		GameObject[] tiles = new GameObject[rows * height * cols];
		int i = 0;
		for (int col = 0; col < cols; col++)
		{
			for (int level = 0; level < height; level++)
			{
				for (int row = 0; row < rows; row++)
				{
					tiles[i++] = MakeTile(row, level, col, rows, cols, tileSize);
				}
			}
		}

		return tiles;
	}

	// The tile at (row, level, col) of a rows x cols grid centred on this object. Rows and columns
	// outside the grid (-1, rows, cols) give the ring around it.
	protected GameObject MakeTile(int row, int level, int col, int rows, int cols, Vector3 size)
	{
		GameObject tile = GameObjectUtils.Instantiate(tilePrefab, true, transform);
		if (tile == null)
		{
			tile = new GameObject();
			tile.transform.parent = transform;
			tile.transform.localRotation = Quaternion.identity;
		}

		tile.name = "Tile " + row + "_" + col;
		tile.transform.localPosition = new Vector3((col - (cols - 1) * 0.5f) * size.x,
		                                           level * size.y,
		                                           (row - (rows - 1) * 0.5f) * size.z);
		tile.layer = TileLayer();

		if (tile.GetComponent<BoxCollider>() == null)
		{
			BoxCollider box = tile.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, -size.y * 0.5f, 0f);
			box.size = size;
		}

		if (tile.GetComponent<PieceTile>() == null)
		{
			tile.AddComponent<PieceTile>();
		}

		return tile;
	}

	// The first layer in the panel's tileLayer mask, or this object's layer without one.
	protected int TileLayer()
	{
		PiecesPanel panel = GetComponentInParent<PiecesPanel>();
		int mask = panel != null ? panel.tileLayer.value : 0;
		for (int layer = 0; layer < 32; layer++)
		{
			if ((mask & (1 << layer)) != 0)
			{
				return layer;
			}
		}

		return gameObject.layer;
	}
}
