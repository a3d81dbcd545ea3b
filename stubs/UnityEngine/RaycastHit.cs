// Plain stand-in for UnityEngine, written from this project's calls.
// RaycastHit: what Physics.Raycast reports.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
		public Vector3 point;
		public Vector3 normal;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
