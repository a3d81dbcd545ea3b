// Plain stand-in for UnityEngine, written from this project's calls.
// SendMessageOptions: whether a message with no receiver logs an error.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
