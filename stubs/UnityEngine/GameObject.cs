// Plain stand-in for UnityEngine, written from this project's calls.
// GameObject: tag, layer, activity down the hierarchy, components, messages by reflection, find by tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true, isPrefab, keep;
		/// <summary>
		/// This is a plain field that takes any string, whereas Unity's GameObject.tag is a
		/// property that throws for a tag not defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			EngineHost.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		internal bool ActiveChain { get { return active && ((object)transform.parentT == null || transform.parentT.go.ActiveChain); } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; !destroyed; t = t.parentT)
				{
					if (!t.go.active) return false;
					if ((object)t.parentT == null) return !t.go.isPrefab;
				}
				return false;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Propagate(!was);
		}

		// Awake/OnEnable (on) or OnDisable and coroutines stopped (off) for this object and its active children.
		internal void Propagate(bool on)
		{
			foreach (Component c in components.ToArray())
			{
				if (activeInHierarchy != on) return;
				if (on) c.Wake(); else c.Sleep(true);
			}
			foreach (Transform t in transform.children.ToArray())
			{
				if (t.gameObject.active) t.gameObject.Propagate(on);
			}
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			EngineHost.components.Add(c);
			if (c is Collider col) Physics.colliders.Add(col);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			Component c = (Component)Create(type);
			if (c is Behaviour b) b.on = true;
			Object.Fill(c);
			Attach(c);
			if (activeInHierarchy) c.Wake();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t) return t;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (c.GetType().Name == type) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] a = GetComponentsInChildren<T>();
			return a.Length > 0 ? a[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> l = new List<T>();
			Collect(transform, l, includeInactive);
			return l.ToArray();
		}

		static void Collect<T>(Transform t, List<T> l, bool all)
		{
			if (!all && !t.gameObject.ActiveChain) return;
			foreach (Component c in t.gameObject.components)
			{
				if (c is T x) l.Add(x);
			}
			foreach (Transform ch in t.children)
			{
				Collect(ch, l, all);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentT)
			{
				T c = t.gameObject.ActiveChain ? t.gameObject.GetComponent<T>() : default(T);
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Deliver(methodName, null, options, 0); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Deliver(methodName, value, options, 0); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Deliver(methodName, null, options, 1); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Deliver(methodName, parameter, options, 1); }

		// mode 0: this object, 1: it and its children, 2: it and its parents. Only active objects receive.
		internal void Deliver(string method, object value, SendMessageOptions options, int mode)
		{
			List<GameObject> targets = new List<GameObject>();
			if (mode == 1)
			{
				foreach (Transform t in GetComponentsInChildren<Transform>()) targets.Add(t.gameObject);
			}
			else
			{
				for (Transform t = transform; t != null; t = mode == 2 ? t.parentT : null) targets.Add(t.gameObject);
			}
			bool found = false;
			foreach (GameObject g in targets)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (g.activeInHierarchy && !c.destroyed) found |= EngineHost.Call(c, method, value);
				}
			}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here, and null from FindGameObjectWithTag, unlike
		/// Unity, which throws a UnityException for a tag not defined in the tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject g in EngineHost.objects)
			{
				if (g.tag == tag && g.activeInHierarchy) l.Add(g);
			}
			return l.ToArray();
		}
	}
}
