using UnityEngine;

public class DestroyPieceOnCollision : MonoBehaviour {

	private void OnTriggerEnter(Collider collider) {
		// Damage Piece if there was a collider to the root
		ReactToObjectFalling reactor = collider.transform.root.GetComponentInChildren<ReactToObjectFalling> ();

		if (reactor != null) {
			reactor.TransformDropped (transform);
		}
	}
}
