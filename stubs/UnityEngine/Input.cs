// Plain stand-in for UnityEngine, written from this project's calls.
// Input: key states set by the host (EngineHost.SetKey); down and up last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Return,
		Escape,
		Space
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		internal static void Set(KeyCode key, bool pressed)
		{
			if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up).Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
		}
	}
}
