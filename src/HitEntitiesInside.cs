/*
 * Each frame after updates, finds colliders of the layer mask within a sphere offset from this
 * object and sends ObjectFellOnTop, with this transform, to each hierarchy outside this object's
 * root.
 */
using UnityEngine;

public class HitEntitiesInside : MonoBehaviour {

	public Vector3 centerOffset;
	public float radius = 0.25f;
	public LayerMask layerMask;

	private void LateUpdate() {
		Collider[] others = Physics.OverlapSphere (transform.position + centerOffset, radius, layerMask);
		for (int i = 0; i < others.Length; ++i) {
			var other = others [i];
			var tr = other.transform;
			if (tr.root == transform.root)
				continue;
			tr.BroadcastMessage ("ObjectFellOnTop", transform, SendMessageOptions.DontRequireReceiver);
		}
	}
}
