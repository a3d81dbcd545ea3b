// Plain stand-in for UnityEngine, written from this project's calls.
// Debug: log lines to the console; DrawRay draws in the editor only, so it does nothing here.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
	}
}
