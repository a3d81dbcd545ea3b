// Plain stand-in for UnityEngine, written from this project's calls.
// Component: its GameObject and Transform, the GetComponent family and messages (forwarded to the GameObject), lifecycle state.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, live, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws for a tag that is not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, SendMessageOptions options) { go.Deliver(methodName, null, options, 0); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.Deliver(methodName, value, options, 0); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.Deliver(methodName, null, options, 2); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.Deliver(methodName, value, options, 2); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.Deliver(methodName, null, options, 1); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.Deliver(methodName, parameter, options, 1); }

		// Awake once, then OnEnable when enabled on an active object.
		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				EngineHost.Call(this, "Awake");
			}
			if (!live && !destroyed && (!(this is Behaviour b) || b.on) && go.activeInHierarchy)
			{
				live = true;
				EngineHost.Call(this, "OnEnable");
			}
		}

		internal void Sleep(bool stopCoroutines)
		{
			if (live)
			{
				live = false;
				EngineHost.Call(this, "OnDisable");
			}
			if (stopCoroutines && this is MonoBehaviour m) m.StopAllCoroutines();
		}
	}
}
