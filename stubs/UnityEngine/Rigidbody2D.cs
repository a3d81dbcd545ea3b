// Plain stand-in for UnityEngine, written from this project's calls.
// Rigidbody2D: AddForce adds to the velocity, which moves the object each fixed step (no gravity, no collisions).
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public float mass = 1f;
		public Vector2 velocity;

		public void AddForce(Vector2 force)
		{
			velocity += force * (Time.fixedDeltaTime / mass);
		}

		void FixedUpdate()
		{
			transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
		}
	}
}
