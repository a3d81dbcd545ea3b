using UnityEngine;

public class PieceTile : MonoBehaviour {
    /// <summary>
    /// X position in grid
    /// </summary>
   public int x;

   /// <summary>
   /// Y position in grid
   /// </summary>
   public int y;

   /// <summary>
   /// Whether any piece is falling or not
   /// </summary>
    public bool isAnyObjectFalling = false;

    /// <summary>
    /// Represents whether it is a peripheral tile for pieces
    /// </summary>
    public bool isPeripheralTile = false;

    /// <summary>
    /// Returns the object that is currently occupying this tile.
    /// </summary>
    /// <value>The object that will occupy.</value>
    public MoveController objectThatWillOccupy { get { return panel.ControllerAt(this); } }

    /// <summary>
    /// Returns if any object that is currently falling or occupying this space will fall here or occupy the space
    /// </summary>
    /// <value><c>true</c> if will be occuppied; otherwise, <c>false</c>.</value>
    public bool willBeOccuppied { get { return isAnyObjectFalling || objectThatWillOccupy != null; } }

   public PiecesPanel panel;
    /// <summary>
    /// Whether this tile is available for pieces from the randomizer.
    /// </summary>
    public bool availableForPieces = true;
}
