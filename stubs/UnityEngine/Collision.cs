// Plain stand-in for UnityEngine, written from this project's calls.
// Collision and ContactPoint: what OnCollisionEnter receives.
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}
}
