// Plain stand-in for UnityEngine, written from this project's calls.
// Application: the build list of scenes the host registers, level loading, persistentDataPath, Quit.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static int level, pending = -1;
		/// <summary>
		/// Each process gets its own folder under the system temp path, so saved data does not
		/// carry over between runs, unlike Unity's fixed per-product persistentDataPath.
		/// </summary>
		internal static readonly string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);

		public static int loadedLevel { get { return level; } }
		public static string loadedLevelName { get { return level >= 0 && level < scenes.Count ? scenes[level].Key : ""; } }
		public static int levelCount { get { return scenes.Count; } }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(dataPath); return dataPath; } }

		public static void LoadLevel(int index) { Request(index); }
		public static void LoadLevel(string name) { Request(scenes.FindIndex(s => s.Key == name)); }
		public static void LoadLevelAsync(int index) { Request(index); }
		public static void LoadLevelAsync(string name) { Request(scenes.FindIndex(s => s.Key == name)); }

		public static void Quit()
		{
			EngineHost.quitRequested = true;
			EngineHost.SendAll("OnApplicationQuit", null);
		}

		// Inside a frame the load happens at the end of it; from the host at once.
		static void Request(int index)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it is not in the build list.");
				return;
			}
			pending = index;
			if (!EngineHost.inFrame) LoadPending();
		}

		internal static void LoadPending()
		{
			int index = pending;
			if (index < 0) return;
			pending = -1;
			foreach (GameObject g in EngineHost.objects.ToArray())
			{
				if (g.transform.parentT == null && !g.isPrefab && !g.keep) EngineHost.DestroyNow(g);
			}
			level = index;
			Time.levelStart = Time.now;
			if (scenes[index].Value != null) scenes[index].Value();
			EngineHost.SendAll("OnLevelWasLoaded", index);
		}
	}
}
