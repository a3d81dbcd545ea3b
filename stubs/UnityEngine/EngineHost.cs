// Plain stand-in for UnityEngine, written from this project's calls.
// EngineHost: what the engine itself does, driven by the host (example/ and tests/): world, player loop, scenes, prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float frameDeltaTime = 1f / 60f;
		public static int frameCount { get; private set; }
		public static bool quitRequested;
		public static event Action resetListeners, frameStartListeners, frameEndListeners;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static bool inFrame;
		internal static int tick;
		static float fixedPending;
		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (g.transform.parentT == null) DestroyNow(g);
			}
			objects.Clear();
			components.Clear();
			routines.Clear();
			invokes.Clear();
			destroys.Clear();
			Physics.pairs.Clear();
			Physics.colliders.Clear();
			Application.scenes.Clear();
			Application.level = 0;
			Application.pending = -1;
			if (Directory.Exists(Application.dataPath)) Directory.Delete(Application.dataPath, true);
			LayerMask.names.Clear();
			PlayerPrefs.DeleteAll();
			Time.Reset();
			Input.Reset();
			Random.rng = new System.Random(0);
			frameDeltaTime = 1f / 60f;
			frameCount = tick = 0;
			fixedPending = 0f;
			quitRequested = inFrame = false;
			resetListeners?.Invoke();
		}

		// A GameObject kept out of the scene with everything parented under it; Instantiate gives an active scene copy.
		public static GameObject CreatePrefab(string name)
		{
			GameObject g = new GameObject(name);
			g.isPrefab = true;
			return g;
		}

		public static void RegisterScene(string name, Action builder) { Application.scenes.Add(new KeyValuePair<string, Action>(name, builder)); }
		public static void SetLayer(int index, string name) { LayerMask.names[index] = name; }
		public static void SeedRandom(int seed) { Random.rng = new System.Random(seed); }
		public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / frameDeltaTime - 1e-3)); }

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Frame();
			}
		}

		static void Frame()
		{
			inFrame = true;
			frameCount++;
			Application.LoadPending();
			frameStartListeners?.Invoke();
			Time.Advance(frameDeltaTime);
			Starts();
			fixedPending += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixedPending >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedPending -= Time.fixedDeltaTime;
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				Each("FixedUpdate");
				Physics.Step();
				Coroutine.Run(2);
				Time.inFixed = false;
			}
			Starts();
			Each("Update");
			Coroutine.Run(0);
			foreach (var i in invokes.ToArray())
			{
				if (i.due > Time.time || !invokes.Remove(i)) continue;
				if (!i.owner.destroyed) Call(i.owner, i.method);
			}
			Each("LateUpdate");
			Coroutine.Run(1);
			List<KeyValuePair<Object, float>> due;
			while ((due = destroys.FindAll(d => d.Value <= Time.time)).Count > 0)
			{
				destroys.RemoveAll(d => d.Value <= Time.time);
				foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
			}
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			Application.LoadPending();
			frameEndListeners?.Invoke();
			Input.EndFrame();
			inFrame = false;
		}

		static void Starts()
		{
			foreach (Component c in components.ToArray())
			{
				if (c.live && !c.destroyed && !c.started)
				{
					c.started = true;
					Call(c, "Start");
				}
			}
		}

		static void Each(string message)
		{
			foreach (Component c in components.ToArray())
			{
				if (c.live && c.started && !c.destroyed) Call(c, message);
			}
		}

		internal static void SendAll(string message, object arg)
		{
			foreach (Object o in Object.SceneObjects())
			{
				if (o is Component c && !c.destroyed) Call(c, message, arg);
			}
		}

		// OnDisable and OnDestroy down the hierarchy, then the objects count as null.
		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			// A Transform passed here is ignored without a message, whereas Unity logs an error
			// that destroying the Transform component is not allowed.
			if (o is GameObject g)
			{
				if (g.activeInHierarchy)
				{
					g.active = false;
					g.Propagate(false);
				}
				Transform[] tree = g.GetComponentsInChildren<Transform>(true);
				foreach (Transform t in tree)
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
					}
				}
				foreach (Transform t in tree)
				{
					t.gameObject.destroyed = true;
					t.gameObject.components.ForEach(c => c.destroyed = true);
				}
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
			}
			else if (o is Component c && !(c is Transform))
			{
				c.Sleep(true);
				if (c.awoken) Call(c, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else if (!(o is Transform))
			{
				o.destroyed = true;
			}
		}

		// Calls a message by reflection (any access, inherited), with the argument when it takes one; false when absent.
		internal static bool Call(Component c, string name, object arg = null)
		{
			Type type = c.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo[] m))
			{
				m = new MethodInfo[2];
				for (Type t = type; t != null; t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int n = mi.GetParameters().Length;
						if (mi.Name == name && n < 2 && !mi.IsGenericMethodDefinition && m[n] == null) m[n] = mi;
					}
				}
				methods[(type, name)] = m;
			}
			MethodInfo f = m[0] == null || arg != null && m[1] != null ? m[1] : m[0];
			if (f == null) return false;
			try
			{
				object r = f.Invoke(c, f == m[1] ? new object[] { arg } : null);
				if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException x)
			{
				Debug.LogError(x.InnerException);
			}
			catch (ArgumentException x)
			{
				Debug.LogError("Failed to call " + name + " on " + c + ": " + x.Message);
			}
			return true;
		}
	}
}
