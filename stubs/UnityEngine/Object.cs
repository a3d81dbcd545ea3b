// Plain stand-in for UnityEngine, written from this project's calls.
// Object: name, destroyed-is-null comparisons, Destroy, DontDestroyOnLoad, Find, Instantiate (deep copy, references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return (object)c != null ? c.gameObject.name : objectName; }
			set { Component c = this as Component; if ((object)c != null) c.gameObject.name = value; else objectName = value; }
		}

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) { return Alive(a) && Alive(b) ? ReferenceEquals(a, b) : Alive(a) == Alive(b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj, float t = 0f)
		{
			if ((object)obj != null)
			{
				EngineHost.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		/// <summary>
		/// A child object marks its root here without any message, whereas Unity warns that
		/// DontDestroyOnLoad works only for root GameObjects.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null)
			{
				g.transform.root.gameObject.keep = true;
			}
		}

		internal static IEnumerable<Object> SceneObjects()
		{
			foreach (GameObject g in EngineHost.objects.ToArray())
			{
				if (g.activeInHierarchy)
				{
					yield return g;
					foreach (Component c in g.components.ToArray())
					{
						yield return c;
					}
				}
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in SceneObjects())
			{
				if (type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> l = new List<T>();
			foreach (Object o in SceneObjects())
			{
				if (o is T t) l.Add(t);
			}
			return l.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject g = original as GameObject ?? (original as Component)?.gameObject;
			if (g == null)
			{
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(g.transform, null, map);
			copy.name = g.name + "(Clone)";
			copy.transform.localPosition = g.transform.position;
			copy.transform.localRotation = g.transform.rotation;
			foreach (KeyValuePair<Object, Object> p in map)
			{
				if (p.Key is Behaviour b) ((Behaviour)p.Value).on = b.on;
				if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
			}
			if (copy.activeInHierarchy) copy.Propagate(true);
			return map[original];
		}

		static GameObject CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject s = src.gameObject, d = new GameObject(s.name);
			d.tag = s.tag;
			d.layer = s.layer;
			d.active = s.active;
			map[s] = d;
			map[src] = d.transform;
			Transform t = d.transform;
			t.localPosition = src.localPosition;
			t.localRotation = src.localRotation;
			t.localScale = src.localScale;
			if (parent != null)
			{
				t.parentT = parent;
				parent.children.Add(t);
			}
			foreach (Component c in s.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Create(c.GetType());
				d.Attach(n);
				map[c] = n;
			}
			foreach (Transform ch in src.children)
			{
				CopyTree(ch, t, map);
			}
			return d;
		}

		internal static object Create(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// Serialized fields: public or [SerializeField] (every field of the stand-ins' own types), not [NonSerialized] or readonly,
		// of a serializable type: primitives, strings, enums, Objects, the stand-ins' structs, [Serializable] classes, arrays and Lists of those.
		static void CopyFields(object s, object d, Type t, Dictionary<Object, Object> map, int depth)
		{
			for (; depth < 8 && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				bool stub = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serial(f.FieldType) || !stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					f.SetValue(d, Copy(f.GetValue(s), f.FieldType, map, depth));
				}
			}
		}

		// A component placed as in a scene: its serialized fields of class type hold values, never null (empty string, array, List, event, curve).
		internal static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.GetValue(c) != null || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)
						|| !Serial(ft) || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType) continue;
					f.SetValue(c, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Create(ft));
				}
			}
		}

		static bool Serial(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object) || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serial(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serial(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || t.IsPrimitive || t.IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
			if (t.IsArray)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return n;
			}
			if (v is IList l && t.IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in l) n.Add(Copy(e, t.GetGenericArguments()[0], map, depth + 1));
				return n;
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			object d = t.IsValueType ? v : Create(v.GetType());
			CopyFields(v, d, v.GetType(), map, depth + 1);
			return d;
		}
	}
}
