using UnityEngine;
using System.Collections.Generic;

public class PiecesPanel : MonoBehaviour
{
    public delegate void OnPanelFull(PiecesPanel panel);

    public Vector3 tileSize { get { return mTileSize; } }

    [HideInInspector, SerializeField]
    protected Vector3 mTileSize;

    [SerializeField] public int rows = 5;
    [SerializeField] public int columns = 5;
    [SerializeField] public TileAutoMapper tileAutoMapper;
    [SerializeField] public BorderTileAutoMapper borderAutoMapper;

    public bool createPanelAtStart = true;

    public OnPanelFull panelFullListeners;

    [HideInInspector, SerializeField]
    protected PieceTile[] tiles = new PieceTile[0];

    [SerializeField,HideInInspector]
    protected PieceTile[] pieceTiles = new PieceTile[0];

    [SerializeField, HideInInspector]
    protected PieceTile[] borderTiles = new PieceTile[0];

    [SerializeField] public LayerMask tileLayer;

    protected PanelValidator validator;

    protected MoveController[] controllersTargetTiles = new MoveController[0];

    /// <summary>
    /// Stores the movecontroller and its target tile when it's moving to it
    /// </summary>
    protected Dictionary<MoveController, PieceTile> controllersToTargets = new Dictionary<MoveController, PieceTile>();

    void Awake()
    {
        if(createPanelAtStart)
            CreatePanel();

        MoveController.moveListeners += OnMoveControllerMoved;
        MoveController.destructionListeners += OnMoveControllerDestroyed;
        controllersTargetTiles = new MoveController[tiles.Length];
    }

    void Start()
    {
        validator = PanelValidator.GetPanelValidatorForPanel(this);

        // Mark the border tiles as peripheral
        for (int i = 0; i < borderTiles.Length; i++)
        {
            PieceTile tile = borderTiles[i];

            if (tile != null)
            {
                tile.isPeripheralTile = true;
            }
        }

        enabled = false;

        GameSetupManager manager = GameSetupManager.instance;
        if (manager != null)
        {
            manager.InstantiatePlayersOnPanel(this);
        }
    }

	public void CreatePanel()
	{
		if(rows <= 0 || columns <= 0)
			return;

		// Cleanup
		for (int i = 0; i < tiles.Length; i++)
		{
			if (tiles[i] != null && tiles[i].gameObject != null)
				Destroy(tiles[i].gameObject);
		}

        // No grid auto mapper
        if (tileAutoMapper == null)
        {
            return;
        }

        // A board made before already counts its border in rows and columns
        if (borderAutoMapper != null && tiles.Length > 0)
        {
            rows -= 2;
            columns -= 2;
        }

        GameObject[] gridTiles = tileAutoMapper.MakeGrid(rows, 1, columns, ref mTileSize);

        // Create border
        if (borderAutoMapper != null)
        {
            GameObject[] gridBorderTiles = borderAutoMapper.MakeGrid(rows, 1, columns, ref mTileSize, false);

            // Adds the extra border tiles to the regularly generated ones
            int tilesLength = gridTiles.Length;
            System.Array.Resize<GameObject>(ref gridTiles, tilesLength + gridBorderTiles.Length);
            System.Array.Copy(gridBorderTiles, 0, gridTiles, tilesLength, gridBorderTiles.Length);

            // Sorts all tiles by their position
            System.Array.Sort(gridTiles, delegate (GameObject g1, GameObject g2)
            {
                Vector3 p1 = g1.transform.position;
                Vector3 p2 = g2.transform.position;
                if (p1.x != p2.x)
                    return p1.x > p2.x ? 1 : -1;

                if (p1.z != p2.z)
                    return p1.z > p2.z ? 1 : -1;

                if (p1.y != p2.y)
                    return p1.y > p2.y ? 1 : -1;

                return 0;
            });

            rows += 2;
            columns += 2;
        }

		tiles = new PieceTile[gridTiles.Length];
		pieceTiles = new PieceTile[(rows-2) * (columns-2)];
		borderTiles = new PieceTile[tiles.Length - pieceTiles.Length];
		int j = 0;
		int k = 0;

		// Create all tiles
		for (int row = 0; row < rows; row++)
		{
			for (int col = 0; col < columns; col++)
			{
				PieceTile t = gridTiles[col * rows + row].AddMissingComponent<PieceTile>();
				t.x = col;
				t.y = row;
                t.panel = this;

				// Create the outer border
				if (row == 0 || row == rows - 1 || col == 0 || col == columns - 1) {
					t.availableForPieces = false;
					borderTiles [j] = t;
					j++;
				} else {
					t.availableForPieces = true;
					pieceTiles [k] = t;
					k++;
				}

				tiles [col * rows + row] = t;
			}
		}

    }

    /// <summary>
    /// Checks whether there are no more tiles in the panel, including combos and moving ones.
    /// </summary>
    /// <returns><c>true</c>, if tiles left was checked, <c>false</c> otherwise.</returns>
    public bool CheckNoTilesLeft()
    {
		if (pieceTiles.Length == 0)
			return false;
		
        if (validator != null && validator.CheckCombos())
        {
            return false;
        }

		// Every inner tile must hold a settled piece
		for (int i = 1; i < rows-1; i++) {
			for (int j = 1; j < columns-1; j++) {
				MoveController mc = ControllerAt (j, i);
				if (mc == null || mc.isOnTheAir)
					return false;
				Piece p = mc.GetComponent<Piece> ();
				if (p == null || p.performingCombo)
					return false;
			}
		}
        
        if (panelFullListeners != null)
            panelFullListeners(this);

        return true;
    }

    /// <summary>
    /// Gets a tile based on the current tile position plus the delta given 
    /// </summary>
    /// <returns>The tile from position.</returns>
    /// <param name="tile">Tile.</param>
    /// <param name="xDisplacement">X displacement to be added.</param>
    /// <param name="yDisplacement">Y displacement to be added.</param>
    public PieceTile GetTileFromPosition(PieceTile tile, int xDisplacement, int yDisplacement)
    {
        if (tile == null)
            return null;

        return GetTileAt(tile.x + xDisplacement, tile.y + yDisplacement);
    }

    /// <summary>
    /// Gets a tile based on the current tile position plus the direction's delta
    /// </summary>
    /// <returns>The tile from position.</returns>
    /// <param name="tile">Tile.</param>
    /// <param name="displacement">Direction displacement to be added.</param>
    public PieceTile GetTileFromPosition(PieceTile tile, Directions displacement)
    {
        if (tile == null)
            return null;

        var displacementVector = DirectionUtilities.DirectionToVector(displacement);

        return GetTileAt(tile.x + (int)displacementVector.x, tile.y + (int)displacementVector.z);
    }

    /// <summary>
    /// Gets the tile at given x and y position.
    /// </summary>
    /// <returns>The tile at.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public PieceTile GetTileAt(int x, int y)
    {
        if (x < 0 || x >= columns || y < 0 || y >= rows)
            return null;
        int idx = x * rows + y;

        if(idx >= tiles.Length)
            return null;

        PieceTile tile = tiles[idx];

        if (tile == null || !(tile.gameObject.activeInHierarchy))
        {
            return null;
        }
        else
        {
            return tile;
        }
    }

    /// <summary>
    /// Returns whether the tile for given coordinates is in the box border 
    /// </summary>
    /// <returns><c>true</c>, if is peripheral was tiled, <c>false</c> otherwise.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public bool TileIsInBorder(int x, int y)
    {
        if (x < 0 || x >= columns || y < 0 || y >= rows)
            return false;

        bool x_periphery = (x == 0 || x == columns - 1);
        bool y_periphery = (y == 0 || y == rows - 1);
        return x_periphery || y_periphery;
    }

    public PieceTile GetRandomFreeTile(bool includeBorder = false)
    {
        var target_array = pieceTiles;
        if (includeBorder)
            target_array = tiles;

        int tile_count = target_array.Length;

        if (tile_count == 0)
            return null;

        int start_index = UnityEngine.Random.Range(0, tile_count);

        for (int i = 0; i < tile_count; i++)
        {
            PieceTile tile = target_array[(i + start_index) % tile_count];

            if (tile != null && tile.gameObject.activeInHierarchy)
            {
                if (!tile.willBeOccuppied || ControllerAt(tile) is PlayerMoveController)
                {
                    return tile;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Gets a free border tile. Make sure to check for null before using, 
    /// as this method may potentialy return no tiles.
    /// If you need to have a tile generated instantly, use GetTileAt(int,int) if you know the exact X,Y tile.
    /// </summary>
    /// <returns>The random free border tile.</returns>
    public PieceTile GetRandomFreeBorderTile()
    {
        var target_array = borderTiles;

        int tile_count = target_array.Length;

        if (tile_count == 0)
            return null;

        int start_index = UnityEngine.Random.Range(0, tile_count);

        for (int i = 0; i < tile_count; i++)
        {
            PieceTile tile = target_array[(i + start_index) % tile_count];

            if (tile != null && tile.gameObject.activeInHierarchy)
            {
                MoveController mc = ControllerAt(tile);
                if (mc == null)
                    return tile;
            }
        }

        return null;
    }

    public PieceTile[] GetCorners()
    {
        PieceTile[] corners = new PieceTile[4];
        corners[0] = GetTileAt(0, 0);
        corners[1] = GetTileAt(0, rows - 1);
        corners[2] = GetTileAt(columns - 1, 0);
        corners[3] = GetTileAt(columns - 1, rows - 1);
        return corners;
    }

    public PieceTile[] GetFreeCorners()
    {
        PieceTile[] corners = GetCorners();
        List<PieceTile> available = new List<PieceTile>();
        for (int i = 0; i < corners.Length; i++)
        {
            PieceTile tile = corners[i];
            if (tile != null && tile.gameObject.activeInHierarchy)
            {
                MoveController mc = ControllerAt(tile);
                if (mc == null)
                    available.Add(tile);
            }
        }

        return available.ToArray();
    }

    /// <summary>
    /// Gets the tile from global position.
    /// </summary>
    /// <returns>The tile at.</returns>
    /// <param name="position">Position.</param>
    public PieceTile GetTileAt(Vector3 position)
    {
		// If there are no tiles, dont execute the ray.
		if (tiles.Length == 0)
			return null;
		
        Ray ray = new Ray(position + Vector3.up, Vector3.down);
        RaycastHit hit;
        if(Physics.Raycast(ray, out hit, 5, (int)tileLayer))
            return hit.collider.GetComponent<PieceTile>();
        return null;
    }

    /// <summary>
    /// Gets the first controller at a given index that doesn't depend on the direction.<br/>
    /// The index changes depending on the direction. If it is Up or Down, the returned Piece
    /// will be the first one hit by the specific INDEX of the CHANGING COLUMNS.<br/>
    /// If it is Left or Right, the returned piece will be the first one hit by the specific
    /// INDEX of the CHANGING ROW.
    /// </summary>
    public MoveController FirstControllerAt(int index, Directions direction)
    {
        // If has no direction, return null.
        if (direction == Directions.None)
            return null;

        // X = Row, Y = Column. Assumes the movement is in the vertical axis, correcting the values if on the horizontal axis.
        var vDirection = DirectionUtilities.DirectionToVector(direction);

        // Init, End and increment values for the "row" iteration.
        int initX = 0;
        int incX = (int)vDirection.z;
        int endX = columns;

        // Init, End and increment values for the "column" iteration.
        int initY = 0;
        int incY = (int)vDirection.x;
        int endY = rows;

        if (vDirection.z != 0)
        {
            // Movement on the vertical axis. Change column value and iterate based on rows.
            initY = index;
            endX = columns;
            incY = 0;

            if (vDirection.z < 0)
            {
                // Moving down. Start iteration from the end, and decrement.
                initX = columns - 1;
                endX = -1;
            }
        }
        else if (vDirection.x != 0)
        {
            // Movement on the horizontal axis. Change row value and iterate based on columns.
            initX = index;
            incX = 0;
            endY = rows;

            if (vDirection.x < 0)
            {
                // Moving left. Start iteration from the end, and decrement.
                initY = rows - 1;
                endY = -1;
            }
        }

        // Walks along the required axis.
        int x = initX;
        int y = initY;
        while (x != endX && y != endY)
        {
            MoveController controller = ControllerAt(y, x);
            if (controller != null)
            {
                return controller;
            }

            x += incX;
            y += incY;
        }


        return null;
    }

    protected void OnMoveControllerDestroyed(MoveController controller)
    {
        if (controller.panel != this)
            return;

        // Remove controller from previous target tile
        if (controllersToTargets.ContainsKey(controller))
        {
            controllersToTargets.Remove(controller);

        }

        PieceTile targetTile = controller.targetTile;
        if (targetTile != null)
        {
            int tileIdx = targetTile.x * rows + targetTile.y;

            if (tileIdx < controllersTargetTiles.Length)
            {
                if (controllersTargetTiles[tileIdx] == controller)
                {
                    controllersTargetTiles[tileIdx] = null;
                }
            }
        }
    }

    protected void OnMoveControllerMoved(MoveController controller, bool willMove)
    {
        if (controller == null || controller.panel != this)
            return;

        int lastTileIdx = 0;
        // Remove controller from previous target tile
        if (controllersToTargets.ContainsKey(controller))
        {
            PieceTile lastTile = controllersToTargets[controller];
            if (lastTile != null)
            {
                lastTileIdx = lastTile.x * rows + lastTile.y;
                if (lastTileIdx < controllersTargetTiles.Length)
                {
                    MoveController currentController = controllersTargetTiles[lastTileIdx];
                    if (currentController == null || currentController == controller)
                    {
                        controllersTargetTiles[lastTileIdx] = null;
                    }
                }
            }
        }

        // Add controller to new target tile
        PieceTile targetTile = controller.targetTile;

        controllersToTargets[controller] = targetTile;

        if (targetTile != null)
        {
            lastTileIdx = targetTile.x * rows + targetTile.y;
            if (lastTileIdx < controllersTargetTiles.Length)
            {
                controllersTargetTiles[lastTileIdx] = controller;
            }
        }
    }

    /// <summary>
    /// Controller that will move to the given tile
    /// </summary>
    /// <returns>The at.</returns>
    /// <param name="tile">Tile.</param>
    public MoveController ControllerMovingTo(PieceTile tile)
    {
        if (tile == null)
        {
            return null;
        }

        int idx = tile.x * rows + tile.y;

        if (idx < controllersTargetTiles.Length)
        {
            return controllersTargetTiles[idx];
        }

        return null;
    }

    /// <summary>
    /// MoveConstroller currently on the given tile.<p/>
    /// You dont need to use this for computing the result of a Movements
    /// </summary>
    /// <returns>The at.</returns>
    /// <param name="tile">Tile.</param>
    public MoveController ControllerAt(PieceTile tile)
    {
        if (tile == null)
        {
            return null;
        }

        int idx = tile.x * rows + tile.y;

        if (idx < controllersTargetTiles.Length)
        {
            return controllersTargetTiles[idx];
        }

        return null;
    }

    public List<MoveController> ControllerAtNeighbours(PieceTile tile)
    {
        if(tile == null) {
            return new List<MoveController>(0);
        }

        List<MoveController> neighbours = new List<MoveController>(4);

        int idx = (tile.x + 1) * rows + tile.y;

        if (idx >= 0 && idx < controllersTargetTiles.Length) {
            MoveController mv = controllersTargetTiles[idx];
            if(mv != null)
                neighbours.Add(controllersTargetTiles[idx]);
        }
        idx = (tile.x - 1) * rows + tile.y;

        if (idx >= 0 && idx < controllersTargetTiles.Length) {
            MoveController mv = controllersTargetTiles[idx];
            if (mv != null)
                neighbours.Add(controllersTargetTiles[idx]);
        }
        idx = tile.x  * rows + (tile.y+1);

        if (tile.y + 1 < rows && idx >= 0 && idx < controllersTargetTiles.Length) {
            MoveController mv = controllersTargetTiles[idx];
            if (mv != null)
                neighbours.Add(controllersTargetTiles[idx]);
        }
        idx = tile.x * rows + (tile.y-1);

        if (tile.y > 0 && idx >= 0 && idx < controllersTargetTiles.Length) {
            MoveController mv = controllersTargetTiles[idx];
            if (mv != null)
                neighbours.Add(controllersTargetTiles[idx]);
        }

        return neighbours;
    }

    /// <summary>
    /// MoveConstroller currently on the given coordinates
    /// </summary>
    /// <returns>The at.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public MoveController ControllerAt(int x, int y)
    {
        return ControllerAt(GetTileAt(x, y));
    }

    /// <summary>
    /// Piece currently on the given coordinates
    /// </summary>
    /// <returns>The at.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public Piece PieceAt(int x, int y)
    {
        MoveController mc = ControllerAt(x, y);
        if (mc == null)
            return null;
        return mc.GetComponent<Piece>();
    }
}
