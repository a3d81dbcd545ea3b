/*
 * Passes drag input to a MoveController as a displacement on the XZ plane, ignoring small drags
 * and controllers with no target tile.
 */
using UnityEngine;

public class PieceDragger : MonoBehaviour {
    public MoveController moveController;
    public float minimunDragSpeed = 1f; // In game units

    void OnDrag(Vector2 delta) {
		if (moveController == null || moveController.targetTile == null)
			return;
		float dragSpeed = delta.magnitude;
		// The drag delta's length is multiplied by the frame time before it is compared with the
		// threshold.
		if (dragSpeed * Time.deltaTime > minimunDragSpeed)
			moveController.Displace(new Vector3(delta.x, 0, delta.y));
    }
}
